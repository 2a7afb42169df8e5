/*
 * Reads and writes the records that link a provider's remote task id to a local task id, using the
 * current database from SterlingService. Each lookup queries one of two named indexes whose keys
 * pair the provider id with either the remote id or the local id, filters on both parts, and loads
 * the first match lazily. Lookups that find nothing return -1000, an empty string or null,
 * depending on the method. Save and Delete flush right after the write, so each change is stored
 * before the call returns.
 */
using System.Linq;

namespace SynchronizationModels
{
    public class TaskMapper :AssetMapper
    {   
        /// <summary>
        /// Returns -1000 when no mapper matches, so callers must check for that value; for example,
        /// provider 2 with a remote id that was never stored gives -1000.
        /// </summary>
        public static int GetLocalIdForRemoteId(int providerId, string remoteId)
        {
            var mappers =
                Telerik.WindowsPhone.Tasks.SterlingService.Current.CurrentDatabase.Query<TaskMapper, int, string, int>(
                    "TaskMapper_ProviderId_RemoteId").Where(k => k.Index.Item1 == providerId).Where(k => k.Index.Item2 == remoteId).Select(k=>k.LazyValue);
            // If several mappers share the same pair, only the first one the query returns is
            // used.
            if (mappers.Any())
            {
                return mappers.First().Value.LocalId;
            }
            else
            {
                return -1000;
            }
            
        }
        /// <summary>
        /// Returns string.Empty rather than null when the local id has no mapping for this
        /// provider.
        /// </summary>
        public static string GetRemoteIdForLocalId(int providerId, int localId)
        {
            var mappers =
                Telerik.WindowsPhone.Tasks.SterlingService.Current.CurrentDatabase.Query<TaskMapper, int, int, int>(
                    "TaskMapper_ProviderId_LocalId").Where(k => k.Index.Item1 == providerId).Where(k => k.Index.Item2 == localId).Select(k=>k.LazyValue);
            if (mappers.Any())
            {
                return mappers.First().Value.RemoteId;
            }
            else
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// Uses the same index and filters as GetLocalIdForRemoteId, but returns the whole record,
        /// or null when none matches.
        /// </summary>
        public static TaskMapper GetMapperByRemoteId(int providerId, string remoteId)
        {
            var mappers =
                Telerik.WindowsPhone.Tasks.SterlingService.Current.CurrentDatabase.Query<TaskMapper, int, string, int>(
                    "TaskMapper_ProviderId_RemoteId").Where(k => k.Index.Item1 == providerId).Where(k => k.Index.Item2 == remoteId).Select(k=>k.LazyValue);
            if (mappers.Any())
            {
                return mappers.First().Value;
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Returns null when no mapper exists for this provider and local id.
        /// </summary>
        public static TaskMapper GetMapperByLocalId(int providerId, int localId)
        {
            var mappers =
                Telerik.WindowsPhone.Tasks.SterlingService.Current.CurrentDatabase.Query<TaskMapper, int, int, int>(
                    "TaskMapper_ProviderId_LocalId").Where(k => k.Index.Item1 == providerId).Where(k => k.Index.Item2 == localId).Select(k=>k.LazyValue);
            if (mappers.Any())
            {
                return mappers.First().Value;
            }
            else
            {
                return null;
            }
        }
        public void Save()
        {
            Telerik.WindowsPhone.Tasks.SterlingService.Current.CurrentDatabase.Save(this);
            Telerik.WindowsPhone.Tasks.SterlingService.Current.CurrentDatabase.Flush();
        }
        public void Delete()
        {
            Telerik.WindowsPhone.Tasks.SterlingService.Current.CurrentDatabase.Delete(this);
            Telerik.WindowsPhone.Tasks.SterlingService.Current.CurrentDatabase.Flush();
        }
    }
}
