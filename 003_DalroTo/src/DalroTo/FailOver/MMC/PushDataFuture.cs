/*
 * Binds the generic Future and TaskWaiter helpers to a push operation whose worker takes an entity
 * type paired with a root entity and returns a bool. Both constructors only forward to their
 * bases, and the parameter defaults to null.
 */
using DalroTo.FailOver.MMC.SnapIn.Controls.SpecializedControls;
using DalroTo.FailOver.MMC.Data;

using DalroTo.MMC.CoreUI.Tools;

namespace DalroTo.FailOver.MMC
{
    public class PushDataFuture : Future<bool, Tuple<EntityDataType, RootDataEntity>>
    {
        public PushDataFuture(WorkerDelegate<bool, Tuple<EntityDataType, RootDataEntity>> func, Tuple<EntityDataType, RootDataEntity> parameter = null)
            : base(func, parameter)
        {

        }
    };

    public class PushDataTaskWaiter : TaskWaiter<PushDataFuture>
    {
        public PushDataTaskWaiter(OnTaskFinishedDelegate taskFinishedDelegate, OnLastCallbackCallDelegate lastCall = null)
            : base(taskFinishedDelegate, lastCall)
        {

        }
    }
}
