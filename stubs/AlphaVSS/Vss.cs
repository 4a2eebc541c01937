// Stand-in for AlphaVSS (Alphaleonis.Win32.Vss), the Windows Volume Shadow Copy service, which is
// a Windows device service and not served here. Only the members VSSSnapshot calls are here. A
// snapshot's device is the volume it was given, so a backup from it reads the live files; a volume
// that is no folder here is refused, as the service refuses an unknown volume. QuerySnapshots and
// DeleteSnapshot act on the snapshots this stand-in made.
using System;
using System.Collections.Generic;

namespace Alphaleonis.Win32.Vss
{
    [Flags]
    public enum VssVolumeSnapshotAttributes
    {
        Persistent = 0x01,
        NoAutoRelease = 0x08
    }

    public enum VssBackupType
    {
        Copy = 5
    }

    public class VssSnapshotProperties
    {
        public Guid SnapshotId { get; internal set; }

        public string SnapshotDeviceObject { get; internal set; }
    }

    public interface IVssImplementation
    {
        IVssBackupComponents CreateVssBackupComponents();
    }

    public interface IVssBackupComponents
    {
        void InitializeForBackup(string bwcmXml);
        void GatherWriterMetadata();
        void SetContext(VssVolumeSnapshotAttributes context);
        void SetBackupState(bool selectComponents, bool backupBootableSystemState, VssBackupType backupType, bool partialFileSupport);
        Guid StartSnapshotSet();
        Guid AddToSnapshotSet(string volumeName, Guid providerId);
        void PrepareForBackup();
        void DoSnapshotSet();
        VssSnapshotProperties GetSnapshotProperties(Guid snapshotId);
        IEnumerable<VssSnapshotProperties> QuerySnapshots();
        void DeleteSnapshot(Guid snapshotId, bool forceDelete);
    }

    public static class VssUtils
    {
        public static IVssImplementation LoadImplementation()
        {
            return new VssImplementation();
        }
    }

    internal class VssImplementation : IVssImplementation
    {
        /// <summary>The snapshots made and not yet deleted, shared as the system's are.</summary>
        internal static readonly List<VssSnapshotProperties> Snapshots = new List<VssSnapshotProperties>();

        public IVssBackupComponents CreateVssBackupComponents()
        {
            return new VssBackupComponents();
        }
    }

    internal class VssBackupComponents : IVssBackupComponents
    {
        private Guid snapshotSetId = Guid.Empty;
        private readonly List<VssSnapshotProperties> pending = new List<VssSnapshotProperties>();

        public void InitializeForBackup(string bwcmXml) { }

        public void GatherWriterMetadata() { }

        public void SetContext(VssVolumeSnapshotAttributes context) { }

        public void SetBackupState(bool selectComponents, bool backupBootableSystemState, VssBackupType backupType, bool partialFileSupport) { }

        public Guid StartSnapshotSet()
        {
            snapshotSetId = Guid.NewGuid();
            return snapshotSetId;
        }

        public Guid AddToSnapshotSet(string volumeName, Guid providerId)
        {
            if (snapshotSetId == Guid.Empty)
                throw new InvalidOperationException("No snapshot set has been started.");
            if (!System.IO.Directory.Exists(volumeName))
                throw new ArgumentException("The volume " + volumeName + " is not supported.");
            var snap = new VssSnapshotProperties
            {
                SnapshotId = Guid.NewGuid(),
                SnapshotDeviceObject = volumeName
            };
            pending.Add(snap);
            return snap.SnapshotId;
        }

        public void PrepareForBackup() { }

        public void DoSnapshotSet()
        {
            lock (VssImplementation.Snapshots)
                VssImplementation.Snapshots.AddRange(pending);
            pending.Clear();
        }

        public VssSnapshotProperties GetSnapshotProperties(Guid snapshotId)
        {
            lock (VssImplementation.Snapshots)
                return VssImplementation.Snapshots.Find(s => s.SnapshotId == snapshotId)
                    ?? throw new ArgumentException("No snapshot with that id.");
        }

        public IEnumerable<VssSnapshotProperties> QuerySnapshots()
        {
            lock (VssImplementation.Snapshots)
                return VssImplementation.Snapshots.ToArray();
        }

        public void DeleteSnapshot(Guid snapshotId, bool forceDelete)
        {
            lock (VssImplementation.Snapshots)
                VssImplementation.Snapshots.RemoveAll(s => s.SnapshotId == snapshotId);
        }
    }
}
