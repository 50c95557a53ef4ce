/*
 * Gives shared, lazily created access to Editor objects by name. The indexer creates an Editor
 * only for names the configuration reports as existing and caches it in a static dictionary that
 * every Editors instance shares. Default resolves the configured default editor name through that
 * indexer.
 */
using System.Collections.Generic;
using System.Threading;

namespace Tridion.Web.UI.Core
{
    public class Editors
    {
        private static Dictionary<string, Editor> _editors = new Dictionary<string, Editor>();
        private static ReaderWriterLockSlim rwl = new ReaderWriterLockSlim();

        /// <summary>
        /// Only one thread holds the upgradeable read lock at a time, and the write lock is taken
        /// only on a miss for an existing editor. Unknown names return null and are not cached, so
        /// they are checked again on every call.
        /// </summary>
        public Editor this[string editorName]
        {
            get
            {
                rwl.EnterUpgradeableReadLock();
                try
                {
                    Editor result;
                    if (!_editors.TryGetValue(editorName, out result) && ConfigurationManager.EditorExists(editorName))
                    {
                        rwl.EnterWriteLock();
                        try
                        {
                            if (!_editors.TryGetValue(editorName, out result))
                            {
                                _editors[editorName] = result = new Editor(editorName);
                            }
                        }
                        finally
                        {
                            rwl.ExitWriteLock();
                        }
                    }
                    return result;
                }
                finally
                {
                    rwl.ExitUpgradeableReadLock();
                }
            }
        }
        /// <summary>
        /// Null when no default editor name is configured or when that editor does not exist.
        /// </summary>
        public Editor Default
        {
            get
            {
                string defaultEditorName = ConfigurationManager.DefaultEditor;
                if (!string.IsNullOrEmpty(defaultEditorName))
                {
                    return this[defaultEditorName];
                }
                return null;
            }
        }
    }
}
