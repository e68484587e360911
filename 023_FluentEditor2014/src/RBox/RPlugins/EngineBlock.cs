/*
 * Holds the running state of the R engine behind a lock, so the plugin code can read and change it
 * from the UI thread and from worker threads.
 */
namespace FluentEditor2015.RBox.RPlugins
{
    public class EngineBlock
    {
        public enum States
        {
            IsRunning,
            IsBuggy,
            IsFinished
        }

        /// <summary>
        /// Starts as IsFinished, which means nothing is running yet.
        /// </summary>
        private States _state = States.IsFinished;
        public States GetState()
        {
            lock (Lock)
            {
                return _state;
            }
        }

        public void SetState(States state)
        {
            lock (Lock)
            {
                _state = state;
            }
        }

        static object Lock = new object();
    }
}
