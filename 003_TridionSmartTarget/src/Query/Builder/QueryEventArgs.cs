using System;

namespace Tridion.SmartTarget.Query.Builder
{

    /// <summary>
    /// Event data for OnBeforeExecute and OnAfterExecute, carrying a short text describing the
    /// stage.
    /// </summary>
    public class QueryEventArgs : EventArgs
    {
        private readonly string _eventInfo;

        public QueryEventArgs(string text)
        {
            _eventInfo = text;
        }

        /// <summary>
        /// Gets the information text of the event.
        /// </summary>
        /// <returns>The information text of the event.</returns>
        public string GetInfo()
        {
            return _eventInfo;
        }
    }

}
