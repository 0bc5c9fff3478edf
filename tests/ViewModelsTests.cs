/*
 * Tests the account and database migration view models, each created through ViewModelSource. The
 * account tests call Init or AccountChanged and read the resulting properties. The migration tests
 * build old and new folders under a temp path, run DoMigration, wait for the background worker to
 * finish, and then check the copied files and the final state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading;
using DesktopApp.Install.CA.Common.Resources;
using DesktopApp.Install.CA.Gui.AccountVerification.ViewModels;
using DesktopApp.Install.CA.Gui.DatabaseMigration.ViewModels;
using DevExpress.Mvvm.POCO;
using Xunit;

namespace DesktopApp.Install.CA.Tests
{
    /// <summary>
    /// The view models are made through ViewModelSource, as their views make them.
    /// </summary>
    public class ViewModelsTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // The account tests never create the folder, so it is deleted only if it exists.
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }

        [Theory]
        [InlineData("CORP\\jdoe")]
        [InlineData("jdoe@corp")]
        public void UserInterfaceViewModel_Init_SwitchesToSearchWithTheBareAccountName(string account)
        {
            var vm = ViewModelSource.Create<UserInterfaceViewModel>();
            vm.Account = account;
            // The cast reaches the change notification of the generated proxy; collecting the
            // names shows that the rewritten Account was announced to the view.
            var raised = new List<string>();
            ((INotifyPropertyChanged)vm).PropertyChanged += (sender, e) => raised.Add(e.PropertyName);

            vm.Init();

            Assert.False(vm.CustomValidation);
            Assert.Equal("jdoe", vm.Account);
            Assert.True(vm.SearchBtnIsEnabled);
            Assert.Contains(nameof(vm.Account), raised);
        }

        [Fact]
        public void UserInterfaceViewModel_AccountChangedInSearch_ClearsTheSearchResult()
        {
            var vm = ViewModelSource.Create<UserInterfaceViewModel>();
            vm.Init();
            // Found is set first so the assert below shows that AccountChanged resets it along
            // with Users.
            vm.Found = true;

            vm.AccountChanged("jsmith");

            Assert.Equal("jsmith", vm.Account);
            Assert.Null(vm.Users);
            Assert.False(vm.Found);
        }

        /// <summary>
        /// choose lets a test set the overwrite options after the paths are set and before Init
        /// runs.
        /// </summary>
        private DatabaseMigrationViewModel Migrate(Action<DatabaseMigrationViewModel> choose = null)
        {
            var vm = ViewModelSource.Create<DatabaseMigrationViewModel>();
            vm.OldPath = folder + "/old";
            vm.NewPath = folder + "/new";
            choose?.Invoke(vm);
            var completed = new ManualResetEventSlim();
            // The handler is attached before Init and DoMigration so the completion signal cannot
            // be missed.
            vm.worker.RunWorkerCompleted += (sender, e) => completed.Set();

            vm.Init();
            vm.DoMigration().Wait();

            // The 30-second bound makes a worker that never completes fail the test instead of
            // hanging it.
            Assert.True(completed.Wait(TimeSpan.FromSeconds(30)));
            return vm;
        }

        [Fact]
        public void DatabaseMigrationViewModel_DoMigration_CopiesTheFolderTree()
        {
            Directory.CreateDirectory(folder + "/old/Db/Archive");
            File.WriteAllText(folder + "/old/main.db", "main");
            File.WriteAllText(folder + "/old/Db/Archive/2020.db", "archive");

            var vm = Migrate();

            Assert.Equal("main", File.ReadAllText(folder + "/new/main.db"));
            Assert.Equal("archive", File.ReadAllText(folder + "/new/Db/Archive/2020.db"));
            // A finished copy leaves progress at 100 and exit code 0.
            Assert.Equal(100, vm.CurrentProgress);
            Assert.True(vm.IsOk);
            Assert.Equal(0, vm.ExitCode);
            Assert.Equal(DatabaseMigrationResources.ResultSuccess, vm.Result);
        }

        [Theory]
        [InlineData(false, "kept")]
        [InlineData(true, "copied")]
        public void DatabaseMigrationViewModel_ExistingFile_IsKeptOrOverwrittenAsChosenForAll(bool acceptedAll, string content)
        {
            Directory.CreateDirectory(folder + "/old");
            Directory.CreateDirectory(folder + "/new");
            File.WriteAllText(folder + "/old/main.db", "copied");
            File.WriteAllText(folder + "/new/main.db", "kept");

            // AcceptedAll and KeptAll are always set as opposites: false keeps the file already in
            // the new folder, true overwrites it with the old one.
            var vm = Migrate(chosen =>
            {
                chosen.AcceptedAll = acceptedAll;
                chosen.KeptAll = !acceptedAll;
            });

            Assert.Equal(content, File.ReadAllText(folder + "/new/main.db"));
            Assert.True(vm.IsOk);
        }
    }
}
