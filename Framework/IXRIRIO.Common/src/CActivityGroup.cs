using System.Collections.Generic;

namespace IXRIRIO.Common
{
    /// <summary>
    /// A step made of steps: they run in the order they were added until one fails or is
    /// cancelled; its error becomes the group's.
    /// </summary>
    public class CActivityGroup : CActivity
    {
        private readonly List<IActivity> m_activities = new List<IActivity>();

        public CActivityGroup(string a_strName)
            : base(a_strName)
        {
        }

        public IEnumerable<IActivity> activities
        {
            get { return m_activities; }
        }

        public void addActivity(IActivity a_activity)
        {
            m_activities.Add(a_activity);
        }

        /// <summary>
        /// An empty group does nothing and ends without error.
        /// </summary>
        protected override void doWork()
        {
            foreach (IActivity activity in m_activities)
            {
                // Activities run one after another on this thread, in the order they were added.
                activity.execute();
                // Failure is checked before cancellation; in both cases the remaining activities
                // never run.
                if (activity.isFailed)
                {
                    // The failing activity's message becomes the group's error.
                    setError(activity.errorMessage);
                    return;
                }
                if (activity.isCancelled)
                {
                    cancel();
                    return;
                }
            }
        }

        public override void cancel()
        {
            // The group is cancelled first, then every activity, including those that have not run
            // yet.
            base.cancel();
            foreach (IActivity activity in m_activities)
            {
                activity.cancel();
            }
        }

        public override void reset()
        {
            // Activities are reset before the group itself, the reverse of the order used in
            // cancel.
            foreach (IActivity activity in m_activities)
            {
                activity.reset();
            }
            base.reset();
        }
    }
}
