using System;
using System.IO;
using System.Reflection;
using Xunit;

using EvleLix;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests {
    /// <summary>
    /// RalmeTroManager is static: each test starts with no store, no current file, no handlers,
    /// ThrowErrors off and an empty working folder of its own.
    /// </summary>
    public abstract class ManagerState : IDisposable {
        protected readonly string m_folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        protected ManagerState() {
            foreach(FieldInfo field in typeof(RalmeTroManager).GetFields(BindingFlags.Static | BindingFlags.NonPublic)) {
                if(typeof(Delegate).IsAssignableFrom(field.FieldType)) {
                    field.SetValue(null, null);
                }
            }
            RalmeTroManager.Settings = null;
            RalmeTroManager.CurrentFileName = string.Empty;
            RalmeTroManager.ThrowErrors = false;
            Directory.CreateDirectory(this.m_folder);
            Environment.CurrentDirectory = this.m_folder;
        }

        public virtual void Dispose() {
            RalmeTroManager.ThrowErrors = false;
            Environment.CurrentDirectory = Path.GetTempPath();
            Directory.Delete(this.m_folder, true);
        }
    }
}
