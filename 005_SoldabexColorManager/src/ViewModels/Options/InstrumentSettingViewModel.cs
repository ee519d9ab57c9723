/*
 * Backs two options pages. The instrument page scans the instrument DLL directory and loads each
 * DLL from its bytes. It lists a DLL when an exported type implements IInstrumentProvider and
 * either has a public static GetInstance method or is a concrete class with a public parameterless
 * constructor. Selecting a provider saves its path in AppConfig and publishes a change message.
 * Importing copies the chosen DLLs into that directory, asking before it overwrites, and then
 * rescans. The job page shows the functions of the chosen catalog with checks that mirror its
 * active functions, and writes the checked set back to the catalog and the shell.
 */
namespace Soldabex.ColorManager.ViewModels.Options
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using Caliburn.Micro;
    using Core;
    using InstrumentCore;
    using LanguageTrans;
    using Microsoft.Win32;
    using Utility;
    using static Utility.DialogHelper;
    using static LanguageTrans.S;

    [BriefView(typeof(InstrumentSettingViewModel))]
    internal class InstrumentSettingViewModel : PropertyChangedBase, IOptionViewModel
    {
        public string DisplayName => _("InstrumentSettingViewModel");
        public ObservableCollection<InstrumentProviderInfo> InstrumentProviders { get; }
            = new ObservableCollection<InstrumentProviderInfo>();

        private InstrumentProviderInfo _currentInstrumentProvider;
        public InstrumentProviderInfo CurrentInstrumentProvider
        {
            get => _currentInstrumentProvider;
            set
            {
                if (Equals(value, _currentInstrumentProvider)) return;
                _currentInstrumentProvider = value;
                // Every selection is saved at once, including the one made while loading. Accept
                // publishes only when the path differs from the stored one.
                Accept();
                NotifyOfPropertyChange();
            }
        }

        public InstrumentSettingViewModel()
        {
            LoadInstrumentInterfaces();
        }

        private void LoadInstrumentInterfaces()
        {
            // Clearing first keeps a rescan after import from duplicating entries.
            InstrumentProviders.Clear();
            if (!Directory.Exists(AppConfig.InstrumentDllDirectory))
            {
                // A change to null runs Accept, which stores a null path and announces it when a
                // provider path was set before.
                CurrentInstrumentProvider = null;
                return;
            }

            foreach (var file in Directory.EnumerateFiles(AppConfig.InstrumentDllDirectory, "*.dll"))
            {
                try
                {
                    // Each file is loaded into the process from its bytes, even when it turns out not
                    // to hold a provider, so the file is not held open and an import can overwrite
                    // it; a reload after import loads the files again.
                    var assembly = Assembly.Load(File.ReadAllBytes(file));
                    // A DLL that lacks the title or description attribute throws here. The catch
                    // below skips it, the same way it skips files that fail to load.
                    var title = assembly.GetCustomAttribute<AssemblyTitleAttribute>().Title;
                    var description = assembly.GetCustomAttribute<AssemblyDescriptionAttribute>().Description;

                    foreach (var type in assembly.GetExportedTypes())
                    {
                        if (typeof(IInstrumentProvider).IsAssignableFrom(type))
                        {
                            if (type.GetMethod("GetInstance", BindingFlags.Public | BindingFlags.Static) != null ||
                                (!type.IsAbstract && !type.IsInterface && type.GetConstructor(Type.EmptyTypes) != null))
                            {
                                InstrumentProviders.Add(new InstrumentProviderInfo()
                                {
                                    Title = title,
                                    Description = description,
                                    Path = file
                                });
                                // Lists at most one entry per DLL, even when the DLL exports
                                // several provider types.
                                break;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Failures are only traced, and the scan goes on with the next file.
                    Trace.TraceError("Load assembly \"{0}\" failed: {1}", file, ex);
                }
            }

            // The stored selection is restored by a case-insensitive path match. When there is no
            // match, the selection becomes null. Reselecting the same file after a rescan
            // publishes nothing, because the paths compare equal.
            CurrentInstrumentProvider = InstrumentProviders.FirstOrDefault(a =>
                string.Compare(a.Path, AppConfig.InstrumentProvider, StringComparison.OrdinalIgnoreCase) == 0);
        }

        public void Accept()
        {
            // The comparison ignores case. Two null paths compare equal, so nothing is stored or
            // published in that case.
            if (string.Compare(AppConfig.InstrumentProvider, CurrentInstrumentProvider?.Path,
                    StringComparison.OrdinalIgnoreCase) != 0)
            {
                AppConfig.InstrumentProvider = CurrentInstrumentProvider?.Path;
                // The message is queued for the UI thread and not awaited.
                IoC.Get<Core.IShell>().EventAggregator.PublishOnUIThreadAsync(
                    new InstrumentProviderChangedMessage(CurrentInstrumentProvider?.Path));
            }
        }

        public async void ImportInstrumentInterface()
        {
            var dlg = new OpenFileDialog();
            {
                dlg.Filter = _("InstrumentDllFilter");
                dlg.Multiselect = true;
                dlg.Title = _("ImportInstrumentInterface");
            }

            if (dlg.ShowDialog() == true)
            {
                var shell = IoC.Get<Core.IShell>();

                if (!Directory.Exists(AppConfig.InstrumentDllDirectory))
                {
                    try
                    {
                        Directory.CreateDirectory(AppConfig.InstrumentDllDirectory);
                    }
                    catch (Exception ex)
                    {
                        await DialogHelper.ShowErrorAsync(_("ImportInstrumentInterface"),
                            $"Create directory \"{AppConfig.InstrumentDllDirectory}\" failed: {ex.Message}");
                        return;
                    }
                }

                // A file counts as skipped when the user declines to overwrite it or when the copy
                // fails. For example, three files, where one existing file is declined and one
                // copy throws, give 1 imported and 2 skipped.
                int imported = 0, skipped = 0;
                foreach (string fileName in dlg.FileNames)
                {
                    var fi = new FileInfo(fileName);
                    var destFile = Path.Combine(AppConfig.InstrumentDllDirectory, fi.Name);
                    if (File.Exists(destFile))
                    {
                        var result =
                            await DialogHelper.AskOkSkipCancel(_("ImportInstrumentInterface"),
                                _("File$0$AlreadyExistsOverwriteIt", fileName));
                        // Any answer other than OK, Cancel included, skips only this file and
                        // continues with the next one.
                        if (result != MessageBoxResult.OK)
                        {
                            skipped++;
                            continue;
                        }
                    }

                    try
                    {
                        // Overwrite is allowed because the user has already agreed to it. The scan
                        // loaded earlier DLLs from their bytes, so the target file is not held
                        // open by it.
                        File.Copy(fileName, destFile, true);
                        imported++;
                    }
                    catch (Exception ex)
                    {
                        await ShowErrorAsync(_("ImportInstrumentInterface"), ex.Message, ex);
                        skipped++;
                    }
                }

                await shell.ShowInformationAsync(_("ImportInstrumentInterface"), _("Imported$0$Skipped$1$", imported, skipped));

                // Rescans, so new providers appear and the stored selection is matched again.
                LoadInstrumentInterfaces();
            }
        }
    }

    /// <summary>
    /// Wraps one lazily created function for a checkbox list. Icon and DisplayName come from the
    /// metadata, which does not create the function itself.
    /// </summary>
    class JobFunctionListItemModel : PropertyChangedBase
    {
        private Lazy<IFunctionViewModel, BriefViewAttribute> _function;
        private bool _isSelected;

        public JobFunctionListItemModel(Lazy<IFunctionViewModel, BriefViewAttribute> function)
        {
            _function = function;
        }

        public string Icon => _function.Metadata.Icon;
        public string DisplayName => _function.Metadata.DisplayName;
        public Lazy<IFunctionViewModel, BriefViewAttribute> Function => _function;

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (value == _isSelected)
                    return;
                _isSelected = value;
                NotifyOfPropertyChange();
            }
        }
    }

    [BriefView(typeof(JobOptionsViewModel))]
    sealed class JobOptionsViewModel : Screen, IOptionViewModel
    {
        private IEnumerable<IFunctionCatalog> _jobTemplates;
        private IFunctionCatalog _selectedJobTemplate;
        private IEnumerable<JobFunctionListItemModel> _functions;

        public string DisplayName => _("JobOptionsViewModel");

        public IEnumerable<IFunctionCatalog> JobTemplates
        {
            get => _jobTemplates;
            set
            {
                if (Equals(value, _jobTemplates)) return;
                _jobTemplates = value;
                NotifyOfPropertyChange();
            }
        }

        public IFunctionCatalog SelectedJobTemplate
        {
            get => _selectedJobTemplate;
            set
            {
                if (Equals(value, _selectedJobTemplate)) return;
                _selectedJobTemplate = value;
                NotifyOfPropertyChange();
                // Rebuilds the list for the new template, with checks mirroring its
                // ActiveFunctions. Accept then writes the selection back and makes this template
                // the shell's current catalog.
                Functions = SelectedJobTemplate.Functions.Select(x => new JobFunctionListItemModel(x)
                {
                    IsSelected = SelectedJobTemplate.ActiveFunctions.Contains(x),
                }).ToArray();
                Accept();
            }
        }

        public IEnumerable<JobFunctionListItemModel> Functions
        {
            get => _functions;
            set
            {
                if (Equals(value, _functions)) return;
                _functions = value;
                NotifyOfPropertyChange();
            }
        }

        protected override void OnActivate()
        {
            base.OnActivate();

            Init();
        }

        private void Init()
        {
            // Requires the registered IShell to be a ShellViewModel, since the cast throws
            // otherwise.
            var shell = ((ShellViewModel)IoC.Get<Core.IShell>());

            JobTemplates = shell.FunctionProvider.Catalogs;
            // Selecting the template runs Accept, which rewrites ActiveFunctions from checks that
            // were just built from it, so its contents end up the same.
            SelectedJobTemplate = shell.CurrentCatalog;
        }

        public void Accept()
        {
            // ActiveFunctions is cleared and refilled in list order, so it ends up holding exactly
            // the checked functions.
            SelectedJobTemplate.ActiveFunctions.Clear();
            foreach (JobFunctionListItemModel item in Functions)
            {
                if (item.IsSelected)
                    SelectedJobTemplate.ActiveFunctions.Add(item.Function);
            }

            ((ShellViewModel)IoC.Get<Core.IShell>()).CurrentCatalog = SelectedJobTemplate;
        }

        public void Recover()
        {
            var shell = ((ShellViewModel)IoC.Get<Core.IShell>());
            // If the shell's current catalog was changed elsewhere, everything is reloaded.
            // Otherwise only the checks are reset to the catalog's active functions, which drops
            // any check changes not yet accepted.
            if (!ReferenceEquals(SelectedJobTemplate, shell.CurrentCatalog))
            {
                Init();
            }
            else
            {
                foreach (JobFunctionListItemModel item in Functions)
                {
                    item.IsSelected = SelectedJobTemplate.ActiveFunctions.Contains(item.Function);
                }
            }
        }
    }
}
