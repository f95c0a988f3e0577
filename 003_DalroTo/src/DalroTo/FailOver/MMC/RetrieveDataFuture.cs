/*
 * Binds the generic Future and TaskWaiter helpers to a retrieval whose worker takes a string and
 * returns a RootDataEntity. Both constructors only forward to their bases.
 */
using DalroTo.FailOver.MMC.Data;

using DalroTo.MMC.CoreUI.Tools;

namespace DalroTo.FailOver.MMC
{
	public class RetrieveDataFuture : Future<RootDataEntity, string>
	{
		public RetrieveDataFuture(WorkerDelegate<RootDataEntity, string> func, string parameter = null) 
			: base(func, parameter) 
		{

		}
	};


	public class RetrieveDataTaskWaiter : TaskWaiter<RetrieveDataFuture>
	{
		public RetrieveDataTaskWaiter(OnTaskFinishedDelegate taskFinishedDelegate, OnLastCallbackCallDelegate lastCall = null) 
            : base(taskFinishedDelegate, lastCall)
		{ 

		}
    }
}
