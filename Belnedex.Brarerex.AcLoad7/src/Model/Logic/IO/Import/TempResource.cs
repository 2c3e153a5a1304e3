/*
 * Runs a callback inside a new GUID-named folder under the system temp path, then deletes that
 * folder and its contents even if the callback throws.
 */
using System;
using System.IO;

using AlriDex.Common;

namespace Belnedex.Brarerex.AcLoad7.Model.Logic.IO.Import
{
    public static class TempResource
    {
        public static void FolderContext(Action<string> f)
        {
            var folder = string.Empty;
            try
            {
                folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
                Directory.CreateDirectory(folder);
                f(folder);
            }
            finally
            {
                if(Directory.Exists(folder))
                    try
                    {
                        Directory.Delete(folder, true);
                    }
                    catch (Exception e)
                    {
                        // Logging instead of rethrowing keeps a delete failure from replacing the
                        // callback's own exception.
                        e.DebugException($"パス：{folder}");
                    }
            }
        }
    }
}
