/*
 * Tracks a value through stages of pending change held in a dictionary keyed by stage: Proposed,
 * then Waiting, then Changing, then Current. Setting Value records a proposal, AcceptProposed
 * queues it as Waiting, StartApplyChanges moves it to Changing and CompleteApplyChanges makes it
 * Current, while AcceptAsCurrent sets a new Current directly. After proposing or accepting, a
 * stage that repeats the value the following stage already yields is dropped. Every stage change
 * raises property-changed notifications for the three Has flags.
 */
using System;
using System.Collections.Generic;
using System.Text;
using JalveTec.Presentation.ViewModel;

namespace JalveTec.Manager
{
    public class ChangeManager<T> : ViewModelBase, Interfaces.IChangeManager<T>
    {
        #region Constructors and Public interface

        /// <summary>
        /// Current is set by both constructors and never removed afterwards, so every lookup of
        /// Current finds a key.
        /// </summary>
        public ChangeManager()
        {
            // Init to the default value of the Type we are holding.
            SetState(ChangeState.Current, default(T));
        }

        public ChangeManager(T initalValue)
        {
            SetState(ChangeState.Current, initalValue);
        }

        public bool HasProposed
        {
            get { return States.ContainsKey(ChangeState.Proposed); }
        }

        public bool HasWaiting
        {
            get { return States.ContainsKey(ChangeState.Waiting); }
        }

        public bool HasChanging
        {
            get { return States.ContainsKey(ChangeState.Changing); }
        }

        public T Value
        {
            // Returns only the applied value; pending stages are read through Intended.
            get { return States[ChangeState.Current]; }
            set
            {
                // A new proposal replaces any earlier one. Example: with Current 5 and no other
                // stage, Value = 5 stores Proposed 5, which EliminateRedundancies then drops
                // because it equals the effective Waiting value 5.
                SetState(ChangeState.Proposed, value);
                EliminateRedundancies();
            }
        }

        /// <summary>
        /// Returns the value a stage would see, falling back along the chain: Proposed checks
        /// Proposed, Waiting, Changing, then Current; Waiting starts at Waiting; Changing checks
        /// only Changing and Current; Current yields Current.
        /// </summary>
        T GetEffectiveStateFor(ChangeState state)
        {
            if (state == ChangeState.Proposed && HasProposed)
                return States[ChangeState.Proposed];

            if (state == ChangeState.Proposed || state == ChangeState.Waiting)
            {
                if (HasWaiting)
                    return States[ChangeState.Waiting];
            }

            if (state == ChangeState.Proposed || state == ChangeState.Waiting || state == ChangeState.Changing)
            {
                if (HasChanging)
                    return States[ChangeState.Changing];
            }

            return States[ChangeState.Current];
        }

        public T Intended
        {
            get
            {
                // Same order as GetEffectiveStateFor(Proposed): the most recent pending value,
                // otherwise Current.
                if (HasProposed)
                    return States[ChangeState.Proposed];
                if (HasWaiting)
                    return States[ChangeState.Waiting];
                if (HasChanging)
                    return States[ChangeState.Changing];

                return States[ChangeState.Current];
            }
        }

        protected enum ChangeState
        {
            Current,
            Changing,
            Waiting,
            Proposed
        }
        /// <summary>
        /// Holds only the stages present; the Has flags report presence of a key, so a stored
        /// default value still counts as a stage.
        /// </summary>
        protected readonly Dictionary<ChangeState, T> States = new Dictionary<ChangeState, T>(3);

        void SetState(ChangeState state, T value)
        {
            States[state] = value;
            OnPropertyChanged(nameof(HasChanging));
            OnPropertyChanged(nameof(HasWaiting));
            OnPropertyChanged(nameof(HasProposed));
        }

        void RemState(ChangeState state)
        {
            States.Remove(state);
            OnPropertyChanged(nameof(HasChanging));
            OnPropertyChanged(nameof(HasWaiting));
            OnPropertyChanged(nameof(HasProposed));
        }

        #endregion

        public void StartApplyChanges()
        {
            // Only one batch can be in flight; while Changing exists, Waiting stays queued until
            // CompleteApplyChanges runs.
            if (HasChanging)
                return;

            // if there are changes waiting, move them to a changing state
            if (HasWaiting)
            {
                SetState(ChangeState.Changing, States[ChangeState.Waiting]);
                RemState(ChangeState.Waiting);
            }
        }

        public void CompleteApplyChanges()
        {
            if (HasChanging)
            {
                // Changing replaces Current; Waiting and Proposed are left alone and no redundancy
                // check runs here.
                SetState(ChangeState.Current, States[ChangeState.Changing]);
                RemState(ChangeState.Changing);
            }
        }

        public void AcceptProposed()
        {
            if (HasProposed)
            {
                SetState(ChangeState.Waiting, States[ChangeState.Proposed]);
                RemState(ChangeState.Proposed);
            }
            EliminateRedundancies();
        }

        public void AcceptAsCurrent(T resulting)
        {
            // Removing an absent Proposed does nothing, since Dictionary.Remove just returns
            // false; Waiting and Changing are kept.
            RemState(ChangeState.Proposed);
            SetState(ChangeState.Current, resulting);
            EliminateRedundancies();
        }

        public void CancelProposed()
        {
            if (HasProposed)
            {
                RemState(ChangeState.Proposed);
            }
            EliminateRedundancies();
        }

        /// <summary>
        /// Removes at most one stage per call. Example: Current 5, Waiting 7, Proposed 7 drops
        /// Proposed; Current 5 with Waiting 5 and no Proposed drops Waiting, because its effective
        /// Changing value is Current 5. The two-argument Equals is object.Equals, so two nulls
        /// compare equal.
        /// </summary>
        void EliminateRedundancies()
        {
            if (HasProposed
                && Equals(GetEffectiveStateFor(ChangeState.Waiting), States[ChangeState.Proposed])
                )
            {
                RemState(ChangeState.Proposed);
                return;
            }
            if (HasWaiting
                && Equals(GetEffectiveStateFor(ChangeState.Changing), States[ChangeState.Waiting])
                )
            {
                RemState(ChangeState.Waiting);
                return;
            }
        }

        public override string ToString()
        {
            var result = new StringBuilder();
            foreach (var pair in States)
            {
                // One line per stored stage, name padded to 8 characters, in the dictionary's
                // enumeration order.
                result.AppendLine($"{pair.Key,-8}: {pair.Value}");
            }
            return result.ToString();
        }
    }
}
