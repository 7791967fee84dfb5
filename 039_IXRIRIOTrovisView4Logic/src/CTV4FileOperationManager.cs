/*
 * Loads and saves parameter files through CTroFile against the database held by a
 * CTV4ApplicationControlManager. loadFile reads the file, compares its module key and version with
 * the database, switches to a matching version or asks the subscribers of
 * loadFileSelectVersionEvent, and then copies the data in through loadTroDataToDatabase; a file
 * for another module is handed to the shell instead. saveFileAs has makeTroFile build a file from
 * a directory subtree and writes it out. Both push a READ action on the database and pop it in
 * finally. Internal events let other code in the assembly cancel a load or a save and translate
 * parameter IDs in both directions.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Collections.Generic;
using IXRIRIO.CoreObjects;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.TroFileManager;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisView4Logic {
    public class CTV4FileOperationManager {
        /// <summary>
        /// CANCEL comes from a start or finish loading subscriber, USER_CANCEL from the check
        /// callback or the version-select subscriber, and NO_FITTING_VERSION when no version
        /// matches and nothing handles loadFileSelectVersionEvent.
        /// </summary>
        public enum LoadFileResult {
            OK,
            CANCEL,
            OK_START_OTHER_INSTANCE,
            WRONG_DEVICE,
            USER_CANCEL,
            NO_FITTING_VERSION
        }
        /// <summary>
        /// loadFile reads only cancel back from these arguments; the data is loaded after the
        /// handler returns, so anything the handler changes in the database happens before loading.
        /// </summary>
        public class CLoadFileSelectVersionEventArgs : EventArgs {
            public bool cancel { get; set; }
            public string versionToLoad { get; internal set; }
            public CTV4BaseDatabase database { get; internal set; }
        }
        /// <summary>
        /// Receives the file path after the header checks and before any data is written; returning
        /// false makes loadFile return USER_CANCEL.
        /// </summary>
        public delegate bool checkLoadDelegate(string a_strPath);


        public event EventHandler<CLoadFileSelectVersionEventArgs> loadFileSelectVersionEvent;
        public event EventHandler oldFileVersionEvent;

        /// <summary>
        /// These are raised with the application control manager as the sender, not this object; a
        /// handler that sets cancel makes loading or saving stop.
        /// </summary>
        internal event EventHandler<CFileOperationEventArgs> startLoadingFileEvent;
        internal event EventHandler<CFileOperationEventArgs> finishLoadingFileEvent;
        internal event EventHandler<CFileOperationEventArgs> saveFileEvent;
        /// <summary>
        /// After each handler runs, the code reads idArgs.id back, so handlers can map IDs between
        /// the database and the file.
        /// </summary>
        internal event EventHandler<CTroFileIDEventArgs> saveTroFileIDEvent;
        internal event EventHandler<CTroFileIDEventArgs> loadTroFileIDEvent;

        public CTV4FileOperationManager() {
        }

        /// <summary>
        /// Returns from exactly one of four paths: an exact version match, a version found in the
        /// version table, a version chosen through the select event, or a different module opened
        /// by the shell. For example, if the version table holds 40 and 41, the current version is
        /// 41 and the file says "40", the loop finds index 0, setVersion(0) runs, and then the data
        /// is loaded.
        /// </summary>
        public LoadFileResult loadFile(string a_strPath, CTV4ApplicationControlManager a_applicationControlManager, checkLoadDelegate a_checkLoadCallback, bool a_bStartOtherTrovisView = true) {
            // Popped in the finally block, so every return, and any exception from reading or
            // parsing, restores the action stack.
            a_applicationControlManager.database.pushTV4Action(TTV4Action.READ);
            try {
                CTroFile troFile = new CTroFile();
                troFile.readFromFile(a_strPath);

                if (troFile.headerData.database == a_applicationControlManager.database.moduleKey) {               
                    // Versions are compared as strings, so the file's header text must equal the
                    // integer's ToString form exactly.
                    if (troFile.headerData.version == a_applicationControlManager.database.versionTable.currentVersionNr.ToString()) {
                        if (a_checkLoadCallback != null && !a_checkLoadCallback(a_strPath)) {
                            return LoadFileResult.USER_CANCEL;
                        }
                        if (!loadTroDataToDatabase(troFile, a_applicationControlManager)) {
                            return LoadFileResult.CANCEL;
                        }
                        return LoadFileResult.OK;
                    }

                    // iIndex stays -1 when no version in the table matches the file.
                    int iIndex = -1;
                    for (int i = 0; i < a_applicationControlManager.database.versionTable.getVersionCount(); i++) {
                        int nDatabaseVersion = a_applicationControlManager.database.versionTable.getVersionNr(i);
                        if (nDatabaseVersion.ToString() == troFile.headerData.version) {
                            iIndex = i;
                            break;
                        }
                    }
                    if (iIndex >= 0) {
                        if (a_checkLoadCallback != null && !a_checkLoadCallback(a_strPath)) {
                            return LoadFileResult.USER_CANCEL;
                        }
                        // Switches the database to the file's version before any values are copied
                        // into it.
                        a_applicationControlManager.setVersion(iIndex);
                        if (!loadTroDataToDatabase(troFile, a_applicationControlManager)) {
                            return LoadFileResult.CANCEL;
                        }
                        return LoadFileResult.OK;
                    }

                    // The callback is asked at most once per call, because each earlier branch
                    // returns.
                    if (a_checkLoadCallback != null && !a_checkLoadCallback(a_strPath)) {
                        return LoadFileResult.USER_CANCEL;
                    }

                    CLoadFileSelectVersionEventArgs loadFileSelectVersionEventArgs = new CLoadFileSelectVersionEventArgs();
                    loadFileSelectVersionEventArgs.database = a_applicationControlManager.database;
                    loadFileSelectVersionEventArgs.versionToLoad = troFile.headerData.version;
                    // Without a subscriber the load is refused; with one, the data goes into
                    // whatever version is active after the handler returns.
                    if (loadFileSelectVersionEvent != null) {
                        loadFileSelectVersionEvent.Invoke(this, loadFileSelectVersionEventArgs);
                        if (loadFileSelectVersionEventArgs.cancel) {
                            return LoadFileResult.USER_CANCEL;
                        }
                    }
                    else {
                        return LoadFileResult.NO_FITTING_VERSION;
                    }
                    if (!loadTroDataToDatabase(troFile, a_applicationControlManager)) {
                        return LoadFileResult.CANCEL;
                    }
                    return LoadFileResult.OK;
                }

                // The module key does not match this database.
                if (!a_bStartOtherTrovisView) {
                    return LoadFileResult.WRONG_DEVICE;
                }
                // With UseShellExecute the path is opened by the application the system associates
                // with the file. The method returns at once without waiting for that process.
                Process myProcess = new Process();
                ProcessStartInfo startInform = new ProcessStartInfo();
                startInform.FileName = a_strPath;
                startInform.UseShellExecute = true;
                myProcess.StartInfo = startInform;
                myProcess.Start();
                return LoadFileResult.OK_START_OTHER_INSTANCE;
            }
            finally {
                a_applicationControlManager.database.popTV4Action();
            }
        }

        /// <summary>
        /// Steps run in this order: old-file notice, tree defaults, start event, parameter values,
        /// global validation, SIF data, project data, clearing the modified state, finish event. A
        /// cancel from the start event returns before any value is written. A cancel from the
        /// finish event returns false even though the values are already in the database.
        /// </summary>
        private bool loadTroDataToDatabase(CTroFile a_TroFile, CTV4ApplicationControlManager a_applicationControlManager) {
            // 330 is the file version that makeTroFile writes; older files raise
            // oldFileVersionEvent but are still loaded.
            if (a_TroFile.headerData.fileVersion < 330) {
                this.oldFileVersionEvent?.Invoke(this, EventArgs.Empty);
            }
            a_applicationControlManager.database.currentTreeTable.loadDefaults(true);

            if (startLoadingFileEvent != null) {
                CFileOperationEventArgs fileOperationEventArgs = new CFileOperationEventArgs(a_TroFile);
                startLoadingFileEvent(a_applicationControlManager, fileOperationEventArgs);
                if (fileOperationEventArgs.cancel) {
                    return false;
                }
            }

            for (int i = 0; i < a_TroFile.parameterData.count; i++) {
                CTroParameter troParameter = a_TroFile.parameterData.getAt(i);
                // int.Parse throws on an item that is not numeric, which ends loadFile with an
                // exception.
                CTroFileIDEventArgs idArgs = new CTroFileIDEventArgs(int.Parse(troParameter.troItem));
                this.loadTroFileIDEvent?.Invoke(this, idArgs);

                IBaseParameter baseParameter;
                // IDs that are not in the current parameter table are skipped without notice.
                if (a_applicationControlManager.database.currentParameterTable.parameters.TryGetValue(idArgs.id, out baseParameter)) {
                    ITV4Parameter tv4Parameter = (ITV4Parameter)baseParameter;
                    // Empty or "---" values become "0" only for value and combo parameters; other
                    // parameter kinds receive the text unchanged.
                    if (troParameter.Value.Length == 0 || troParameter.Value == "---") {
                        if (baseParameter is CValueParameter || baseParameter is CComboParameter) {
                            troParameter.Value = "0";
                        }
                    }
                    baseParameter.Value = troParameter.Value;
                    // This restores the state number stored by makeTroFile, where bit 0 was
                    // cleared before saving.
                    tv4Parameter.parameterSource = (TParameterDataSource)troParameter.state;
                }
            }
            // Validation runs once, after all values are set, so it sees the complete set from the
            // file.
            a_applicationControlManager.database.currentMainTable.globalValidate();

            // Several directories can share one sif object; the set makes sure each one runs
            // updateToSIF and readFromFile only once.
            HashSet<ISIFDataCoreWrapper> SIFiterator = new HashSet<ISIFDataCoreWrapper>();
            foreach (CBaseTreeNode treeNode in a_applicationControlManager.database.currentTreeTable.nodeList) {
                if (treeNode.treeItemType == TTreeItemTypes.DIRECTORY) {
                    CTV4Directory tv4Directory = (CTV4Directory)treeNode.treeItemDirectory;
                    if (!SIFiterator.Contains(tv4Directory.sif)) {
                        SIFiterator.Add(tv4Directory.sif);
                        tv4Directory.sif.updateToSIF();
                        tv4Directory.sif.readFromFile(a_TroFile);
                    }
                }
            }

            a_applicationControlManager.projectData = a_TroFile.projectData;

            // Cleared after loading, so the values that came from the file do not count as unsaved
            // changes.
            a_applicationControlManager.clearModified();

            if (finishLoadingFileEvent != null) {
                CFileOperationEventArgs fileOperationEventArgs = new CFileOperationEventArgs(a_TroFile);
                finishLoadingFileEvent(a_applicationControlManager, fileOperationEventArgs);
                if (fileOperationEventArgs.cancel) {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// If saveFileEvent cancels, makeTroFile returns null and nothing is written. The modified
        /// state is cleared only when the root node is saved, because a subtree file does not hold
        /// every parameter.
        /// </summary>
        public void saveFileAs(string a_strPath, CTV4ApplicationControlManager a_applicationControlManager, IBaseDirectoryTreeNode a_directoryTreeNode) {
            a_applicationControlManager.database.pushTV4Action(TTV4Action.READ);

            try {
                CTroFile troFile = makeTroFile(a_applicationControlManager, a_directoryTreeNode);
                if (troFile == null) {
                    return;
                }

                troFile.writeToFile(a_strPath);

                if (a_directoryTreeNode == a_applicationControlManager.database.currentTreeTable.rootNode) {
                    a_applicationControlManager.clearModified();
                }
            }
            finally {
                a_applicationControlManager.database.popTV4Action();
            }
        }

        private CTroFile makeTroFile(CTV4ApplicationControlManager a_applicationControlManager, IBaseDirectoryTreeNode a_directoryTreeNode) {
            CTroProjectData projectData;
            // For the root, the manager's own project data object is used, so its lastModifiedTime
            // is updated in place. A subtree gets a copy with fresh times and consistentDataSet
            // set to false.
            if (a_directoryTreeNode == a_applicationControlManager.database.currentTreeTable.rootNode) {
                projectData = a_applicationControlManager.projectData;
            }
            else {
                projectData = new CTroProjectData(a_applicationControlManager.projectData.project, a_applicationControlManager.projectData.where, a_applicationControlManager.projectData.who, a_applicationControlManager.projectData.more,
                    DateTime.Now, DateTime.Now
                    );
                projectData.consistentDataSet = false;
            }
            projectData.lastModifiedTime = DateTime.Now;

            // The header carries the module key and current version number that loadFile checks,
            // plus file version 330.
            CTroHeaderData headerData = new CTroHeaderData(a_applicationControlManager.database.moduleKey, a_applicationControlManager.database.versionTable.currentVersionNr.ToString(),
                330, false, "TROVIS-VIEW " + a_applicationControlManager.getVersionInfo().tv4VersionText
                );
            CTroParameterData parameterData = new CTroParameterData();
            CTroFile troFile = new CTroFile(projectData, headerData, parameterData);

            // SIF data
            HashSet<ISIFDataCoreWrapper> SIFiterator = new HashSet<ISIFDataCoreWrapper>();
            foreach (CBaseTreeNode treeNode in a_applicationControlManager.database.currentTreeTable.nodeList) {
                if (treeNode.treeItemType == TTreeItemTypes.DIRECTORY) {
                    // For SIF data the selected directory itself is included; for parameters
                    // below, only isChildOf is tested.
                    if (treeNode.isChildOf(a_directoryTreeNode) || treeNode == a_directoryTreeNode) {
                        CTV4Directory tv4Directory = (CTV4Directory)treeNode.treeItemDirectory;
                        if (!SIFiterator.Contains(tv4Directory.sif)) {
                            SIFiterator.Add(tv4Directory.sif);
                            tv4Directory.sif.writeToFile(troFile);
                        }
                    }
                }
            }

            // parameter
            foreach (IBaseTreeNode treeNode in a_applicationControlManager.database.currentTreeTable.nodeList) {
                if (treeNode.treeItemType == TTreeItemTypes.PARAMETER) {
                    // Parameters that are execute-flagged, locked and not readable are left out of
                    // the file.
                    if (treeNode.treeItemParameter.executeFlag && treeNode.isItemLocked && !treeNode.isItemReadable) {
                        continue;
                    }
                    if (treeNode.isChildOf(a_directoryTreeNode)) {
                        IBaseParameter baseParameter = treeNode.treeItemParameter;
                        ITV4Parameter tv4Parameter = (ITV4Parameter)treeNode.treeItemParameter;
                        CTroParameter troParameter = new CTroParameter();
                        int nState = (int)tv4Parameter.parameterSource;
                        // Clears bit 0 of the state; for example, 5 is stored as 4.
                        nState &= ~1;
                        troParameter.state = nState;

                        CTroFileIDEventArgs idArgs = new CTroFileIDEventArgs(baseParameter.id);
                        this.saveTroFileIDEvent?.Invoke(this, idArgs);
                        troParameter.troItem = idArgs.id.ToString();
                        troParameter.Value = baseParameter.Value;
                        parameterData.add(troParameter);
                    }
                }
            }

            // A handler can still change troFile here or cancel the save before it is written.
            if (saveFileEvent != null) {
                CFileOperationEventArgs fileOperationEventArgs = new CFileOperationEventArgs(troFile);
                saveFileEvent(a_applicationControlManager, fileOperationEventArgs);
                if (fileOperationEventArgs.cancel) {
                    return null;
                }
            }
            return troFile;
        }
    }
}
