/*
 * Tests autorun and auto-login. AutorunViewModel offers operators as the auto-login user.
 * SystemSettingsViewModel's apply command writes the entry assembly's path to the machine Run key
 * and stores the preference, and turning both options off removes the value and the preference.
 * RunValue reads the "JalteVik" value, and SetEntryAssembly gives the test AppDomain an entry
 * assembly so the path exists. The second test stores no user once the chosen one becomes an
 * integration client.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using JALTEVIK.BusinessLogic.Repository;
using JALTEVIK.BusinessLogic.Security;
using JALTEVIK.Data;
using JALTEVIK.Tests.Data;
using JALTEVIK.ViewModels;
using JALTEVIK.ViewModels.Archive;
using JALTEVIK.ViewModels.Security;
using JALTEVIK.ViewModels.SystemTab;
using Microsoft.Win32;
using JALTEVIK.Tests.Security;
using Xunit;

namespace JALTEVIK.Tests.SystemTab
{
    [Collection("Database")]
    public class AutorunTests
    {
        private static object RunValue()
        {
            // RunValue gives null when the Run key or the value is absent.
            using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run"))
                return key == null ? null : key.GetValue("JalteVik");
        }

        // The Run value is the program's entry assembly, which a test AppDomain lacks: running an
        // empty Main in it, as the program's start runs its own, sets one.
        private static void SetEntryAssembly()
        {
            // Once set, the entry assembly stays for the AppDomain, so later calls return at once.
            if (Assembly.GetEntryAssembly() != null)
                return;
            var folder = Path.GetTempPath();
            // AssemblyBuilderAccess.Save lets the dynamic assembly be written to the temp folder.
            var assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("JalteVikEntry"), AssemblyBuilderAccess.Save, folder);
            var type = assembly.DefineDynamicModule("JalteVikEntry", "JalteVikEntry.exe").DefineType("Program", TypeAttributes.Public);
            var main = type.DefineMethod("Main", MethodAttributes.Public | MethodAttributes.Static, typeof(void), Type.EmptyTypes);
            // Main only returns.
            main.GetILGenerator().Emit(OpCodes.Ret);
            type.CreateType();
            assembly.SetEntryPoint(main);
            // Save must come before ExecuteAssembly, which loads the exe from the file just
            // written.
            assembly.Save("JalteVikEntry.exe");
            AppDomain.CurrentDomain.ExecuteAssembly(Path.Combine(folder, "JalteVikEntry.exe"));
        }

        [SqliteFact]
        public void AutorunAppliedForTheFirstOperatorWritesTheRunValueAndThePreferenceAndTurningItOffRemovesBoth()
        {
            SetEntryAssembly();
            using (new TestDatabase())
            {
                var store = new UsersRepository();
                var autorunSettings = new AutorunSettingsRepository();
                var users = new UsersViewModel(store);
                var autorun = new AutorunViewModel(users, autorunSettings);
                var system = new SystemSettingsViewModel(autorun, new RecordFilesVerifierViewModel(new RepositoryManager()));
                // With only the built-in admin, admin is selected.
                Assert.Equal("admin", autorun.SelectedUser.Username);
                UsersTests.Create(users, "client", "secret", Resources.IntegrationClientRole);
                UsersTests.Create(users, "oper", "secret", Resources.OperatorRole);
                // Adding an operator moves the selection to it; the integration client is not
                // offered.
                Assert.Equal("oper", autorun.SelectedUser.Username);
                Assert.DoesNotContain(autorun.Users, u => u.Username == "client");

                autorun.IsAutorunChecked = autorun.IsAutoLoginChecked = true;
                Assert.True(system.ApplySettingsCommand.CanExecute(null));
                system.ApplySettingsCommand.Execute(null);
                // Apply writes the entry assembly's location as the Run value.
                Assert.Equal(Assembly.GetEntryAssembly().Location, RunValue());
                var stored = autorunSettings.GetAutorunSettings();
                Assert.True(stored.IsAutorunChecked && stored.IsAutoLoginChecked);
                Assert.Equal("oper", stored.User.username);
                // The auto-login command logs in as the stored user.
                new AccountViewModel(store, autorunSettings).AutoLoginCommand.Execute(null);
                Assert.Equal("oper", AccountHelper.CurrentUserIdentityName);
                // An unsaved choice is not stored when the users change: Apply still has it to store.
                autorun.IsAutorunChecked = false;
                UsersTests.Create(users, "oper2", "secret", Resources.OperatorRole);
                // The store still holds autorun on, and Apply stays enabled to store the pending
                // change.
                Assert.True(autorunSettings.GetAutorunSettings().IsAutorunChecked);
                Assert.True(system.ApplySettingsCommand.CanExecute(null));

                autorun.IsAutorunChecked = autorun.IsAutoLoginChecked = false;
                system.ApplySettingsCommand.Execute(null);
                Assert.Null(RunValue());
                stored = autorunSettings.GetAutorunSettings();
                Assert.False(stored.IsAutorunChecked || stored.IsAutoLoginChecked);
                // The current identity is cleared so the login does not carry into later tests.
                AccountHelper.CurrentUserIdentityName = null;
            }
        }

        // The auto-login user, made an integration client since, is not offered: with no user
        // selected, Apply stays enabled and stores the choices without a user.
        [SqliteFact]
        public void WithTheAutoLoginUserNoLongerOfferedApplyStoresNoUser()
        {
            SetEntryAssembly();
            using (new TestDatabase())
            {
                var autorunSettings = new AutorunSettingsRepository();
                var users = new UsersViewModel(new UsersRepository());
                UsersTests.Create(users, "oper", "secret", Resources.OperatorRole);
                users.SelectedUser = users.Users.Single(u => u.Username == "oper");
                // The stored auto-login user is given by id only.
                autorunSettings.Update(new AutorunRecord { IsAutoLoginChecked = true, User = new user { id = users.SelectedUser.Id } });
                users.EditedUser.Role = Resources.IntegrationClientRole;
                // The operator becomes an integration client after being stored as the auto-login
                // user.
                users.UpdateUserCommand.Execute(null);

                var autorun = new AutorunViewModel(users, autorunSettings);
                // That user is no longer offered, so none is selected.
                Assert.Null(autorun.SelectedUser);
                Assert.True(autorun.SaveAutorunCommand.CanExecute(null));
                autorun.IsAutorunChecked = true;
                autorun.SaveAutorunCommand.Execute(null);
                Assert.Null(autorunSettings.GetAutorunSettings().User);
                autorun.IsAutorunChecked = false;
                autorun.SaveAutorunCommand.Execute(null);
                // Saving with autorun off removes the Run value.
                Assert.Null(RunValue());
            }
        }
    }
}
