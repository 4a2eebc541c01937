using Alphaleonis.Win32.Vss;
using System;
using System.Linq;

namespace LandaRix
{
    /// <summary>
    /// Create and Close Snapshot.
    /// 
    /// objects of this calls are not thread safe to prevent
    /// huge overhead in implemntation. thread safety
    /// is much simpler in the programs using
    /// this library.
    /// </summary>
    public class VSSSnapshot
    {
        private string snapShotDevice;
        private IVssImplementation _vssImplementation;
        private IVssBackupComponents _backup;
        bool createdSnapshot = false;
        private Guid MyGuid01;
        private Guid MyGuid02;
        public VSS.WriteMessageDelegate writeMessageEvent;

        public VSSSnapshot()
        {

        }

        public string SnapShotDevice
        {
            get { return snapShotDevice; }
        }

        public string CreateSnapshot(string drive)
        {
            string volume = drive;

            // One snapshot per object until CloseSnapShot resets the flag. A repeat call answers
            // "failed." without calling VSS.
            if (!createdSnapshot)
            {
                try
                {
                    WriteMessage("VSSSnapshot has started being created.");
                    _vssImplementation = VssUtils.LoadImplementation();
                    _backup = _vssImplementation.CreateVssBackupComponents();
                    _backup.InitializeForBackup(null);
                    WriteMessage("VSSSnapshot has intialized the snapshot.");
                    _backup.GatherWriterMetadata();
                    _backup.SetContext(VssVolumeSnapshotAttributes.Persistent //Keeps the shadow copy after the backup components are released.
                                              | VssVolumeSnapshotAttributes.NoAutoRelease); //Prevents the shadow copy from being deleted automatically on release.
                    // The Copy backup type leaves the files' backup history unchanged.
                    _backup.SetBackupState(false, true, VssBackupType.Copy, false);
                    WriteMessage("VSSSnapshot has fully setup snapshot.");
                    MyGuid01 = _backup.StartSnapshotSet();
                    WriteMessage("VSSSnapshot has created snapshot set. volume is " + volume);
                    // Guid.Empty lets VSS pick the default provider.
                    MyGuid02 = _backup.AddToSnapshotSet(volume, Guid.Empty);
                    WriteMessage("VSSSnapshot has added drive to snapshot set.");
                    // PrepareForBackup must come before DoSnapshotSet, which makes the shadow
                    // copy.
                    _backup.PrepareForBackup();
                    _backup.DoSnapshotSet();
                    WriteMessage("VSSSnapshot has finished doing snapshot.");



                    // snapShotDevice is set only here, on success; the server keeps a snapshot
                    // only when it is non-null.
                    snapShotDevice = _backup.GetSnapshotProperties(MyGuid02).SnapshotDeviceObject;
                    createdSnapshot = true;
                    return snapShotDevice;
                }
                catch (Exception e)
                {
                    // The answer for a failure is "failed.", never the error text, so it cannot be
                    // taken for a device.
                    WriteMessage("VSSSnapshot failed: " + e.Message);
                    return "failed.";
                }
            }

            return "failed.";
        }
 
        public bool CloseSnapShot()
        {

            bool result;
                
            try
            {
                // The snapshot was made persistent with no auto release, so dropping _backup would
                // not remove it. It is deleted explicitly by matching the device path.
                foreach (VssSnapshotProperties snap in _backup.QuerySnapshots())
                {
                    if (snap.SnapshotDeviceObject == snapShotDevice)
                    {
                        _backup.DeleteSnapshot(snap.SnapshotId, true);
                    }

                }
                _backup = null;
                createdSnapshot = false;

                result = true;
            }
            catch (Exception)
            {
                // Before any CreateSnapshot call _backup is null, which also ends here as false.
                result = false;
            }

            return result;
        }


        private void WriteMessage(string msg)
        {
            // There is no null check, so writeMessageEvent must be attached before CreateSnapshot.
            writeMessageEvent(DateTime.Now.ToString("* HH:mm:ss - ") + msg);
        }

    }
}
