/*
 * Gives shared, lazily created access to Model objects by name, caching each model the
 * configuration reports as existing in a static dictionary shared by all Models instances.
 */
using System.Collections.Generic;
using System.Threading;

namespace Tridion.Web.UI.Core
{
    public class Models
    {
        private static Dictionary<string, Model> _models = new Dictionary<string, Model>();
        private static ReaderWriterLockSlim rwl = new ReaderWriterLockSlim();

        /// <summary>
        /// Uses the same locking as the editor lookup: an upgradeable read, with the write lock
        /// only on a miss for an existing model. Unknown names return null and are not cached.
        /// </summary>
        public Model this[string modelName]
        {
            get
            {
                rwl.EnterUpgradeableReadLock();
                try
                {
                    Model result;
                    if (!_models.TryGetValue(modelName, out result) && ConfigurationManager.ModelExists(modelName))
                    {
                        rwl.EnterWriteLock();
                        try
                        {
                            if (!_models.TryGetValue(modelName, out result))
                            {
                                _models[modelName] = result = new Model(modelName);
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
    }
}
