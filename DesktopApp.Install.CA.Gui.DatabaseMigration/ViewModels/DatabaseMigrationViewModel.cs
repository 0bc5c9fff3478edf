/*
 * Copies a directory tree from OldPath to NewPath on a BackgroundWorker, reporting progress,
 * asking before overwriting existing files and optionally deleting the old tree. Init must run
 * first: it attaches DoWork to the worker and records the directories, files and total byte size
 * that DoWork and Delete later use. DoMigration then creates NewPath and starts the worker. DoWork
 * copies every non-conflicting file first, then settles conflicts through dialogs, then offers
 * deletion and calls Success. Dialog buttons and the Close handler talk to the worker thread only
 * through shared flags: CanRun, AcceptedAll, KeptAll and ContinueWithoutCopyPressed.
 */
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using DevExpress.Xpf.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using DesktopApp.Install.CA.Common.Helpers;
using DesktopApp.Install.CA.Common.Resources;
using DesktopApp.Install.CA.Common.Structs;

namespace DesktopApp.Install.CA.Gui.DatabaseMigration.ViewModels
{
    [POCOViewModel]
    public class DatabaseMigrationViewModel 
    {
        /// <summary>
        /// The base getter returns null; the DevExpress POCO-generated subclass supplies the real
        /// service. Ok and ContinueWithoutCopy therefore only work when the view model is created
        /// through the POCO factory.
        /// </summary>
        public virtual ICurrentWindowService WindowService => null;

        public string Description { get; set; }

        /// <summary>
        /// Percentage from 0 to 100, computed as bytes handled so far divided by FilesSize.
        /// </summary>
        public int CurrentProgress { get; set; }

        public bool AcceptedAll { get; set; }

        public bool KeptAll { get; set; }

        /// <summary>
        /// Pause gate checked by CanProcessRun between files. Close sets it false while its
        /// question is open, and only the Back button sets it true again. After the other button
        /// the worker stays paused.
        /// </summary>
        private bool CanRun { get; set; } = true;

        /// <summary>
        /// True only after Success and false after Failure. Close skips its cancel question when
        /// this is true.
        /// </summary>
        public bool? IsOk { get; set; } = false;

        public string OldPath { get; set; }

        public string NewPath { get; set; }

        public string[] Files { get; set; }

        public string[] Directories { get; set; }

        public DirectoryInfo[] OldPathDirsInfo { get; set; }

        /// <summary>
        /// Sum of the lengths of every file found by Init. It is the denominator of the progress
        /// percentage.
        /// </summary>
        public float FilesSize { get; set; }

        public bool CanExecuteMigration { get; set; } = true;

        public bool CanChoose { get; set; } = true;

        public bool DeleteOldPath { get; set; }

        public bool RadioButtonCopy { get; set; } = true;

        public bool RadioButtonDontCopy { get; set; }

        public bool ContinueWithoutCopyPressed { get; set; }

        public string Result { get; set; }

        /// <summary>
        /// Stays 1 until Success sets it to 0.
        /// </summary>
        public int ExitCode { get; set; } = 1;

        public BackgroundWorker worker = new BackgroundWorker();

        [Command]
        public void Init()
        {
            InitWorker();
            // Directories is recursive and feeds the folder mirroring in DoWork. OldPathDirsInfo
            // holds only the top-level subfolders and is what Delete removes. For example, with
            // Old\A\B, Directories has Old\A and Old\A\B, while OldPathDirsInfo has only A.
            Directories = Directory.GetDirectories(OldPath, "*", SearchOption.AllDirectories);
            OldPathDirsInfo = new DirectoryInfo(OldPath).GetDirectories();
            // This file list is fixed here. Files added to OldPath later are neither copied nor
            // deleted.
            Files = Directory.GetFiles(OldPath, "*.*", SearchOption.AllDirectories);
            FilesSize = 0;
            foreach (var fileName in Files)
            {
                FileInfo oldFileInfo = new FileInfo(fileName);
                FilesSize += oldFileInfo.Length;
            }
            Refresh();
        }

        [AsyncCommand]
        public async Task DoMigration()
        {             
            // Choices are locked before any work starts. A later Failure keeps them locked.
            CanChoose = false;
            this.RaisePropertyChanged(p => p.CanChoose);
            try
            {            
                // Directory failures, and RunWorkerAsync throwing because the worker is already
                // busy, both land in the catch block and call Failure.
                if (!Directory.Exists(NewPath))
                {
                    Directory.CreateDirectory(NewPath);
                }
                // RunWorkerAsync returns as soon as the worker starts. This await finishes then,
                // not when copying ends, so the following Refresh runs while DoWork is still
                // going.
                await Task.Factory.StartNew(() =>
                    {
                        worker.RunWorkerAsync();
                    }, TaskCreationOptions.None);
                Refresh();
            }
            catch (Exception)
            {
                Failure();
            }
        }

        [Command]
        public void Ok()
        {            
            // Publishes the final state before the window closes. Because IsOk is true after a
            // successful run, the Close command asks nothing.
            Refresh();
            WindowService.Close();
        }

        [Command]
        public void ContinueWithoutCopy()
        {
            // ContinueWithoutCopyQuestion's Yes button sets ContinueWithoutCopyPressed. The window
            // closes only if the flag is already true when it is checked below.
            DialogOpenerHelper.StartDialogAsync(new System.Threading.Thread(() => { ContinueWithoutCopyQuestion(); }));
            if (ContinueWithoutCopyPressed)
            {
                // NewPath is still created even though nothing is copied into it.
                if (!Directory.Exists(NewPath))
                {
                    Directory.CreateDirectory(NewPath);
                }
                WindowService.Close();
            }
        }

        [AsyncCommand]
        public async Task Close(CancelEventArgs args)
        {
            // The question is shown only while the migration has not succeeded and the user has
            // not chosen to continue without copying. Nothing in the body is awaited, so the
            // method completes synchronously.
            if (IsOk != true && !ContinueWithoutCopyPressed)
            {
                // Pauses DoWork at its next per-file checkpoint while the user decides.
                CanRun= false;
                this.RaisePropertyChanged(p => p.CanRun);
                ThemedMessageBox.Show(DatabaseMigrationResources.DataMigrationCancelQuestion,
                    new List<UICommand>
                {
                    new UICommand
                    {
                        Id = MessageResult.Abort,
                        Caption = DatabaseMigrationResources.CancelMigration,
                        IsCancel = false,
                        IsDefault = false,
                        Command = new DelegateCommand<CancelEventArgs>(c =>
                        {
                            // Cancelling migration leaves args.Cancel untouched, so the window
                            // closes. It ensures NewPath exists, but does not set CanRun back to
                            // true.
                            if (!Directory.Exists(NewPath))
                            {
                                Directory.CreateDirectory(NewPath);
                            }
                        })
                    },
                    new UICommand
                    {
                        Id = MessageResult.Cancel,
                        Caption =  DatabaseMigrationResources.Back,                        
                        IsDefault = true,
                        IsCancel = false,
                        Command = new DelegateCommand<CancelEventArgs>(c =>
                        {
                            // Back keeps the window open and resumes the paused worker.
                            args.Cancel = true;                            
                            CanRun = true;
                        })
                    }
                },
                    null,
                    DatabaseMigrationResources.DataMigrationCancel,
                    MessageBoxImage.Exclamation,
                    false,
                    MessageBoxOptions.None,
                    WindowStartupLocation.CenterOwner,
                    default(WindowTitleAlignment),
                    null);
            }
        }    

        [Command]
        public void RadioButtonDontCopyChecked()
        {
            // Clears CanExecuteMigration; RadioButtonCopyChecked sets it again.
            CanExecuteMigration = false;
            Refresh();
        }

        [Command]
        public void RadioButtonCopyChecked()
        {
            CanExecuteMigration = true;
            Refresh();
        }

        public void DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread. Any exception stops the remaining work and reports
            // Failure, and files already copied stay in NewPath.
            try
            {
                //creating new folders
                foreach (var directory in Directories)
                {
                    // Mirrors each folder by replacing the OldPath text in its path. Old\A\B
                    // becomes New\A\B, and missing parent folders are created as well. The prefix
                    // matches because Init built these paths from the same OldPath string.
                    Directory.CreateDirectory(directory.Replace(OldPath, NewPath));                    
                }
                //coping
                float totalCopied = 0;
                // Files that already exist at the target are deferred. All conflict-free copies
                // therefore finish before the user is asked anything.
                List<PathsStruct> needsConfirmation = new List<PathsStruct>();
                foreach (var fileName in Files)
                {
                    // Blocks here, between files, while CanRun is false.
                    CanProcessRun();
                    FileInfo oldFileInfo = new FileInfo(fileName);
                    FileInfo newFileInfo = new FileInfo(fileName.Replace(OldPath, NewPath));
                    if (!newFileInfo.Exists)
                    {
                        Description = newFileInfo.FullName;
                        this.RaisePropertyChanged(p => p.Description);
                        File.Copy(fileName, newFileInfo.FullName);
                        totalCopied += oldFileInfo.Length;
                        // With FilesSize 400 and files of 100 and 300 bytes, progress goes 25 and
                        // then 100.
                        CurrentProgress = (int)(totalCopied / FilesSize * 100);
                        worker.ReportProgress(CurrentProgress);
                        Refresh();
                        continue;
                    }                    
                    // Existing targets are neither copied nor counted in progress yet; the second
                    // pass handles them.
                    needsConfirmation.Add(new PathsStruct(oldFileInfo, newFileInfo));
                }
                if (needsConfirmation.Count!=0)
                {
                    foreach (var pathInfoElement in needsConfirmation)
                    {
                        CanProcessRun();
                        FileInfo oldFile = pathInfoElement.OldFile;
                        FileInfo newFile = pathInfoElement.NewFile;
                        Description = newFile.FullName;                        
                        Refresh();
                        // AcceptedAll overwrites without asking, and KeptAll skips the file.
                        // Otherwise the user is asked, and their answer can set either flag for
                        // the files that follow.
                        if (AcceptedAll)
                        {
                            File.Copy(oldFile.FullName, newFile.FullName, true);
                        }
                        else if (!KeptAll)
                        {
                            DialogOpenerHelper.StartDialogAsync(new System.Threading.Thread(() => { OverwriteQuestion(oldFile, newFile); }));
                        }
                        // The file counts toward progress whether it was overwritten or kept.
                        // Progress still reaches 100 when every conflict is kept.
                        totalCopied += oldFile.Length;
                        CurrentProgress = (int)(totalCopied / FilesSize * 100);
                        worker.ReportProgress(CurrentProgress);
                        Refresh();
                    }
                }
                // This value is only published by the Refresh inside Success.
                CurrentProgress = 100;
                if (DeleteOldPath)
                {
                    Description = DatabaseMigrationResources.OldFilesRemoving;
                    this.RaisePropertyChanged(p => p.Description);
                    // Delete runs only if the user answers Yes in this dialog.
                    DialogOpenerHelper.StartDialogAsync(new System.Threading.Thread(() => { DeleteOldPathQuestion(); }));
                }
                Success();
            }
            catch (Exception)
            {
                Failure();
            }
        }       
       
        private void CanProcessRun()
        {
            // Polls every 500 ms on the worker thread, so the UI thread is never blocked while
            // waiting.
            while (true)
            {
                if (CanRun)
                {
                    break;
                }
                System.Threading.Thread.Sleep(500);
            }
        }

        private void Delete()
        {
            try
            {                
                //deleting files                
                foreach (var fileName in Files)
                {
                    File.Delete(fileName);
                }
                //deleting folders
                foreach (DirectoryInfo directoryName in OldPathDirsInfo)
                {
                    // Skips the folder that is NewPath, ignoring trailing backslashes, and any
                    // folder that contains NewPath. A target nested inside OldPath therefore
                    // survives.
                    if (!directoryName.FullName.TrimEnd('\\').Equals(NewPath.TrimEnd('\\')) 
                        && !IsSubdir(directoryName.FullName, NewPath)
                        && Directory.GetFiles(directoryName.FullName, "*.*", SearchOption.AllDirectories) != null)
                    {
                        // Clears the read-only flag on the folder itself before the recursive
                        // delete.
                        directoryName.Attributes &= ~FileAttributes.ReadOnly;
                        directoryName.Delete(true);
                    }
                }
                //deleting main folder if empty
                if (Directory.GetFiles(OldPath, "*.*", SearchOption.AllDirectories).Length == 0 && Directory.GetDirectories(OldPath, "*", SearchOption.AllDirectories).Length == 0)
                {
                    Directory.Delete(OldPath, true);
                }
            }
            catch (Exception)
            {
                // This Failure sets IsOk to false and Result to failure, even though copying
                // already succeeded.
                Failure();
            }
        }
               
        private void InitWorker()
        {
            // Without this handler, RunWorkerAsync would start a worker with nothing to do.
            worker.DoWork += new DoWorkEventHandler(DoWork);
            // BackgroundWorker.ReportProgress throws InvalidOperationException unless this is
            // true.
            worker.WorkerReportsProgress = true;
            worker.WorkerSupportsCancellation = true;
            worker.WorkerSupportsCancellation = false;
            CurrentProgress = 0;
        }

        private void Success()
        {
            // ExitCode 0 marks success, and clearing CanExecuteMigration prevents a second run.
            IsOk = true;
            ExitCode = 0;
            CanExecuteMigration = false;
            Result = DatabaseMigrationResources.ResultSuccess;
            Refresh();
        }

        private void Failure()
        {
            IsOk = false;
            Result = DatabaseMigrationResources.ResultFailure;
            // Re-enabling CanExecuteMigration allows another attempt, while CanChoose stays
            // locked.
            CanExecuteMigration = true;
            CanChoose = false;
            Refresh();
        }

        private void OverwriteQuestion(FileInfo oldFile, FileInfo newFile)
        {
            var caption = DatabaseMigrationResources.FileOverwrite;
           
            // Description holds the target path at this point, because DoWork sets it before
            // asking.
            ThemedMessageBox.Show(DatabaseMigrationResources.FileOverwriteQuestion + " " + Description + "?",
                    new List<UICommand>
                    {
                        //yes
                        new UICommand
                        {
                            // Several buttons share MessageResult.Abort as their Id, so each
                            // button's command, not the Id, decides the outcome.
                            Id = MessageResult.Abort,
                            Caption = DatabaseMigrationResources.Overwrite,
                            IsCancel = false,
                            IsDefault = false,
                            Command = new DelegateCommand<CancelEventArgs>(c =>
                            {

                              // Overwrites only this one file.
                              File.Copy(oldFile.FullName, newFile.FullName, true);
                            })
                        },
                        //yesAll
                        new UICommand
                        {
                             Id = MessageResult.Abort,
                            Caption = DatabaseMigrationResources.OverwriteAll,
                            IsCancel = false,
                            IsDefault = false,
                            Command = new DelegateCommand<CancelEventArgs>(c =>
                            {
                                 File.Copy(oldFile.FullName, newFile.FullName, true);
                                // Also makes DoWork overwrite all later conflicting files without
                                // asking.
                                AcceptedAll = true;
                            })
                        },
                        //cancel
                        new UICommand
                        {
                            Id = MessageResult.Cancel,
                            Caption = DatabaseMigrationResources.Keep,                           
                            IsCancel = true,
                            IsDefault = true
                        },
                        //noAll
                        new UICommand
                        {
                            Id = MessageResult.Abort,
                            Caption = DatabaseMigrationResources.KeepAll,
                            IsCancel = false, 
                            IsDefault = false,
                            Command = new DelegateCommand<CancelEventArgs>(c =>
                            {
                                // Makes DoWork skip all later conflicting files without asking.
                                KeptAll = true;
                            })
                        }
                 },
                    null,
                    caption,
                    MessageBoxImage.Question,
                    false,
                    MessageBoxOptions.None,
                    WindowStartupLocation.CenterOwner,
                    default(WindowTitleAlignment),
                    null);
        }       

        private void DeleteOldPathQuestion()
        {
            var caption = DatabaseMigrationResources.OldFilesRemoving;
            ThemedMessageBox.Show(DatabaseMigrationResources.OldFilesRemovingQuestion,
                new List<UICommand>
                    {
                        new UICommand
                        {
                            Id = MessageResult.Abort,
                            Caption = DatabaseMigrationResources.Yes,
                            IsCancel = false,
                            IsDefault = false,
                            Command = new DelegateCommand<CancelEventArgs>(c => { Delete(); })
                        },
                        new UICommand
                        {
                            Id = MessageResult.Cancel,
                            Caption = DatabaseMigrationResources.No,                           
                            IsCancel = true,
                            IsDefault = true
                        }
                 },
                null,
                caption,
                MessageBoxImage.Exclamation,
                false,
                MessageBoxOptions.None,
                WindowStartupLocation.CenterOwner,
                default(WindowTitleAlignment),
                null);
        }

        private void ContinueWithoutCopyQuestion()
        {            
            ThemedMessageBox.Show(DatabaseMigrationResources.ContinueWithoutCopyQuestion,
                    new List<UICommand>
                    {
                        //yes
                        new UICommand
                        {
                            Id = MessageResult.Abort,
                            Caption = DatabaseMigrationResources.Yes,
                            IsCancel = false,
                            IsDefault = false,
                            Command = new DelegateCommand<CancelEventArgs>(c =>
                            {
                                // Only Yes sets the flag; No leaves it false, so
                                // ContinueWithoutCopy does not close the window.
                                ContinueWithoutCopyPressed=true;
                            })
                        },                        
                        //cancel
                        new UICommand
                        {
                            Id = MessageResult.Cancel,
                            Caption = DatabaseMigrationResources.No,
                            IsCancel = true,
                            IsDefault = true
                        }
                 },
                    null,
                    null,
                    MessageBoxImage.Exclamation,
                    false,
                    MessageBoxOptions.None,
                    WindowStartupLocation.CenterScreen,
                    default(WindowTitleAlignment),
                    null);
        }

        /// <summary>
        /// Returns true when dir1 is a proper ancestor of dir2. It walks dir2's parents and
        /// compares each one's full path with dir1's. For example, IsSubdir("Old\A", "Old\A\New")
        /// matches at the first parent. A path equal to dir2 itself is not a match, which is why
        /// Delete checks equality separately.
        /// </summary>
        private bool IsSubdir(string dir1, string dir2)
        {
            DirectoryInfo dirInfo1 = new DirectoryInfo(dir1);
            DirectoryInfo dirInfo2 = new DirectoryInfo(dir2);
            bool isSubdir = false;
            while (dirInfo2.Parent != null)
            {
                if (dirInfo2.Parent.FullName == dirInfo1.FullName)
                {
                    isSubdir = true;
                    break;
                }
                dirInfo2 = dirInfo2.Parent;
            }
            return isSubdir;
        }

        /// <summary>
        /// Raises change notifications for the properties bound to the window. AcceptedAll, KeptAll
        /// and FilesSize are not included.
        /// </summary>
        private void Refresh()
        {
            this.RaisePropertyChanged(p => p.IsOk);           
            this.RaisePropertyChanged(p => p.Result);
            this.RaisePropertyChanged(p => p.NewPath);
            this.RaisePropertyChanged(p => p.OldPath);
            this.RaisePropertyChanged(p => p.ExitCode);
            this.RaisePropertyChanged(p => p.CurrentProgress);
            this.RaisePropertyChanged(p => p.CanExecuteMigration);
            this.RaisePropertyChanged(p => p.DeleteOldPath);
            this.RaisePropertyChanged(p => p.Description);
            this.RaisePropertyChanged(p => p.RadioButtonCopy);
            this.RaisePropertyChanged(p => p.RadioButtonDontCopy);
            this.RaisePropertyChanged(p => p.CanChoose);
        }
    }
}
