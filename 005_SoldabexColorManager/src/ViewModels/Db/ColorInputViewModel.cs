/*
 * Backs a dialog for entering or editing one color sample: a name, groups of color values and a
 * list of tolerances. Groups come from three sources: typed in through a value-input dialog,
 * measured on the shell's densitometer, or copied from a sample picked in the color database. For
 * editing, SetColorSample must run first and keeps a reference to the stored sample. An accepting
 * TryClose then checks the name and groups and writes them back into that sample. Tolerance edits,
 * by contrast, change that sample at once. GetColorSample hands the result out after the dialog
 * closes, and validation errors reach the view through INotifyDataErrorInfo.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Caliburn.Micro;
using Soldabex.ColorDb;
using Soldabex.ColorManager.Core;
using Soldabex.ColorManager.DbConnection;
using Soldabex.ColorManager.Models;
using Soldabex.ColorManager.Utility;
using Soldabex.DataCore;
using Tolerance = Soldabex.ColorDb.Tolerance;

namespace Soldabex.ColorManager.ViewModels.Db
{
    internal sealed class ColorInputViewModel : Screen, INotifyDataErrorInfo
    {
        #region Variables
        /// <summary>
        /// Supplies the window manager for the sub-dialogs, the densitometer used for measuring and
        /// the color database used for import and tolerances.
        /// </summary>
        private Soldabex.ColorManager.Core.IShell _shell;

        /// <summary>
        /// Holds one message list per property name; HasErrors is true while any key is present,
        /// which is what blocks an accepting close.
        /// </summary>
        private Dictionary<string, List<string>> _errors = new Dictionary<string, List<string>>();
        #endregion Variables

        #region Properties
        /// <summary>
        /// Each path that adds a group first looks for one with the same ColorValueType and updates
        /// it instead, so each type normally has one group.
        /// </summary>
        public BindableCollection<ColorValueGroupModel> ColorValueGroups { get; private set; } = new BindableCollection<ColorValueGroupModel>();

        public BindableCollection<Tolerance> Tolerances { get; private set; } = new BindableCollection<Tolerance>();
        #endregion Properties

        public ColorInputViewModel(IShell shell)
        {
            DisplayName = LanguageTrans.S._("s_ColorInput");
            _shell = shell;

            // The command is enabled only while a densitometer exists and reports itself open.
            MeasurementCommand = new RelayCommand(MeasureColorData, CanMeasureColorData);
        }

        #region ShowDialogAsync Properties


        private string _colorName;

        public string ColorName
        {
            get { return _colorName; }
            set
            {
                if (value == _colorName)
                    return;
                // A non-empty name clears the name error, but an empty one does not set it; that
                // check happens only in TryClose.
                if (!string.IsNullOrEmpty(value))
                {
                    ClearErrors(nameof(ColorName));
                }
                _colorName = value;
                NotifyOfPropertyChange(nameof(ColorName));
            }
        }
        #endregion ShowDialogAsync Properties


        #region INotifyPropertyChanged Properties
        private bool _isProgressRingActive;

        public bool IsProgressRingActive
        {
            get { return _isProgressRingActive; }
            set
            {
                if (value == _isProgressRingActive)
                    return;
                _isProgressRingActive = value;
                NotifyOfPropertyChange(nameof(IsProgressRingActive));
            }
        }
        #endregion INotifyPropertyChanged Properties

        #region Command Properties
        public RelayCommand MeasurementCommand { get; private set; }
        #endregion Command Properties

        #region Computed Properties
        /// <summary>
        /// These guards go false while a measurement runs, so manual input and import are blocked
        /// until it ends.
        /// </summary>
        public bool CanInputColorData => !_isMeasuring;
        public bool CanImportColorData => !_isMeasuring;
        #endregion Computed Properties

        #region Member Variables
        private bool _isMeasuring;

        public bool IsMeasuring
        {
            get { return _isMeasuring; }
            set
            {
                if (value == _isMeasuring) return;
                _isMeasuring = value;
                NotifyOfPropertyChange(nameof(IsMeasuring));
                // The guards are computed from _isMeasuring and have no setters of their own, so
                // they must be announced here for bound controls to refresh.
                NotifyOfPropertyChange(nameof(CanInputColorData));
                NotifyOfPropertyChange(nameof(CanImportColorData));
            }
        }

        /// <summary>
        /// Null for a new sample; set by SetColorSample when an existing one is edited.
        /// </summary>
        private ColorSample _colorSample;

        // The measurement conditions whose values the groups show.
        private static readonly HashSet<string> _shownConditions = new HashSet<string>(new[] {"M0", "M1", "M2", "M3"});

        #endregion Member Variables

        /// <summary>
        /// Copies the edited name and values back into the sample being edited. Values whose id no
        /// longer appears are detached from it; values with id 0 are new and added. Values under a
        /// condition other than M0 to M3 are not shown in the groups and stay. Tolerances are kept
        /// in step by the tolerance handlers instead.
        /// </summary>
        private void UpdateColorSample()
        {
            _colorSample.ColorName = ColorName;
            var colorValues = new List<ColorValue>();
            foreach (ColorValueGroupModel colorValueGroup in ColorValueGroups)
            {
                colorValues.AddRange(colorValueGroup.GetColorValues());
            }

            // Remove obsolete color values
            var ids = colorValues.Select(x => x.ColorValueId).ToArray();
            foreach (ColorValue colorValue in _colorSample.ColorValues.Where(x => !ids.Contains(x.ColorValueId) && _shownConditions.Contains(x.MeasurementSpecification.MeasurementCondition)).ToArray())
            {
                _colorSample.ColorValues.Remove(colorValue);
                colorValue.ColorSample = null;
                // Both the navigation reference and the foreign key are cleared so the value is
                // fully unlinked from the sample.
                colorValue.ColorSampleId = Guid.Empty;
            }

            // Add new color values.
            foreach (ColorValue colorValue in colorValues)
            {
                // Values with a non-zero id already belong to the sample and are left where they
                // are.
                if (colorValue.ColorValueId == 0)
                    _colorSample.ColorValues.Add(colorValue);
            }
        }

        #region ShowDialogAsync Methods
        /// <summary>
        /// When an edited sample of type T exists it is returned as is, already updated on an accepting close;
        /// otherwise a new T is built from the dialog contents.
        /// </summary>
        public T GetColorSample<T>() where T : ColorSample, new()
        {
            // Holds only when an edited sample was set and is of the requested type; a null or
            // differently typed sample falls through to building a new one.
            if (_colorSample is T)
                return (T) _colorSample;
            var ret = new T();
            ret.ColorName = ColorName;
            foreach (ColorValueGroupModel colorValueGroup in ColorValueGroups)
            {
                foreach (ColorValue colorValue in colorValueGroup.GetColorValues())
                {
                    ret.ColorValues.Add(colorValue);
                }
            }
            foreach (var tolerance in Tolerances)
            {
                ret.Tolerances.Add(tolerance);
            }
            return ret;
        }

        /// <summary>
        /// Loads an existing sample for editing; call it before the dialog is shown so that
        /// TryClose and the tolerance handlers work on this instance.
        /// </summary>
        public void SetColorSample<T>(T sample) where T : ColorSample
        {
            _colorSample = sample;
            ColorName = sample.ColorName;
            SetColorValueGroups(sample.ColorValues);

            // Cleared first so tolerances from an earlier load do not stay in the list.
            Tolerances.Clear();
            Tolerances.AddRange(sample.Tolerances);


        }

        private void SetColorValueGroups(IEnumerable<ColorValue> colorValues, bool referenceColorValues = true)
        {
            // Only values under the shown conditions are grouped, by their type string; the
            // referenceColorValues flag is passed on to the group model unchanged, and
            // ImportColorData passes false.
            foreach (var group in colorValues.Where(clr=> _shownConditions.Contains(clr.MeasurementSpecification.MeasurementCondition)).GroupBy(x => x.ColorValueType))
            {
                var colorValueGroup = ColorValueGroups.FirstOrDefault(x => x.ColorValueType == group.Key);
                if (colorValueGroup == null)
                {
                    ColorValueGroups.Add(new ColorValueGroupModel(group.Key, group, referenceColorValues));
                }
                else
                {
                    colorValueGroup.Set(group.Key, group, referenceColorValues);
                }
            }
        }

        /// <summary>
        /// Validation runs only for an accepting close; both checks run before the return, so an
        /// empty name and empty groups are reported together.
        /// </summary>
        public override void TryClose(bool? dialogResult = null)
        {
            if (dialogResult == true)
            {
                if (string.IsNullOrWhiteSpace(ColorName))
                {
                    SetErrors(nameof(ColorName), new List<string>(new[] {LanguageTrans.S._("s_ColorNameCannotBeEmpty")}));
                }

                if (ColorValueGroups.Count == 0)
                {
                    SetErrors(nameof(ColorValueGroups), new List<string>(new[] { LanguageTrans.S._("s_ColorValuesCannotBeEmpty") }));
                }

                // Returning here leaves the dialog open with the errors shown; a cancel or a null
                // result skips all checks.
                if (HasErrors)
                    return;
            }

            // Fill the color sample; a cancel leaves it as it was.
            if (_colorSample != null && dialogResult == true)
                UpdateColorSample();

            base.TryClose(dialogResult);
        }
        #endregion ShowDialogAsync Methods


        #region Control Buttons

        public void InputColorData()
        {
            var vm = new ColorValueInputViewModel();
            bool? result = _shell.WindowManager.ShowDialog(vm);
            if (result == true)
            {
                // The dialog's type is matched by its enum name against the groups' type strings.
                var colorValueGroup = ColorValueGroups.FirstOrDefault(x => x.ColorValueType == vm.ColorValueType.ToString());
                if (colorValueGroup == null)
                {
                    ColorValueGroups.Add(vm.GetColorValues());
                }
                else
                {
                    colorValueGroup.Assign(vm.GetColorValues());
                }

                // At least one group now exists, so any empty-groups error is cleared.
                ClearErrors(nameof(ColorValueGroups));
            }
        }


        /// <summary>
        /// Runs as the measurement command's handler. The blocking Measure call goes to the thread
        /// pool so the view stays responsive. The finally block resets IsMeasuring on success and
        /// on failure alike.
        /// </summary>
        private async void MeasureColorData(object o)
        {
            IsProgressRingActive = true;
            IsMeasuring = true;
            ISample sample;
            try
            {
                sample = await Task.Run(() => _shell.Densitometer.Measure());
            }
            catch (Exception ex)
            {
                IsProgressRingActive = false;
                // On failure the error is shown and the groups are left untouched.
                await DialogHelper.ShowErrorAsync(LanguageTrans.S._("s_Measurement"), ex.Message, ex);
                return;
            }
            finally
            {
                IsMeasuring = false;
            }

            IsProgressRingActive = false;

            ColorValueGroupModel group;
            // The group's type is derived from the measured sample, and a new empty group is
            // created when none of that type exists yet.
            string colorValueType = ColorValueGroupModel.GetColorValueType(sample);
            group = ColorValueGroups.FirstOrDefault(x => x.ColorValueType == colorValueType);
            if (group == null)
            {
                group = new ColorValueGroupModel {ColorValueType = colorValueType};
                ColorValueGroups.Add(group);
            }

            group.FillColorValues(sample, false, true);


            ClearErrors(nameof(ColorValueGroups));
        }

        private bool CanMeasureColorData(object o)
        {
            // With no densitometer the null check yields false, so measuring stays disabled.
            return _shell.Densitometer?.IsOpen ?? false;
        }

        public void ImportColorData()
        {
            // Show selection window.
            var vm = new ColorSelectionViewModel(_shell.ColorDb);
            bool? result = _shell.WindowManager.ShowDialog(vm);
            // A null result, as when the window closes without a choice, counts as a cancel.
            if (!(result ?? false))
                return;

            // Copy ColorValueGroups when ColorName is empty.
            if (string.IsNullOrWhiteSpace(ColorName))
            {
                ColorName = vm.SelectedColor.ColorName;
                SetColorValueGroups(vm.SelectedColor.ColorValues, false);
                ClearErrors(nameof(ColorValueGroups));
            }
        }
        #endregion Control Buttons

        #region ColorValues
        /// <summary>
        /// A removed group's stored values are detached from the edited sample only on an accepting
        /// close, when UpdateColorSample no longer finds their ids.
        /// </summary>
        public void DeleteColorValues(ColorValueGroupModel colorValueGroup)
        {
            ColorValueGroups.Remove(colorValueGroup);
        }

        public void ModifyColorValues(ColorValueGroupModel colorValueGroup)
        {
            // The dialog is seeded with this group, and on OK the group takes over the edited
            // values through Assign.
            var vm = new ColorValueInputViewModel(colorValueGroup);
            bool? result = _shell.WindowManager.ShowDialog(vm);
            if (result == true)
            {
                colorValueGroup.Assign(vm.GetColorValues());
            }
        }
        #endregion ColorValues

        #region Tolerances
        /// <summary>
        /// The new tolerance goes into the shown list and, when editing, straight into the stored
        /// sample rather than waiting for TryClose.
        /// </summary>
        public async void AddTolerance()
        {
            var vm = new ToleranceInputViewModel(_shell.ColorDb);
            bool? result = await DialogHelper.ShowDialogAsync(vm);
            if (result == true)
            {
                var tolerance = vm.Tolerance;
                Tolerances.Add(tolerance);
                _colorSample?.Tolerances.Add(tolerance);
            }
        }

        public async void ModifyTolerance(Tolerance tolerance)
        {
            var vm = new ToleranceInputViewModel(_shell.ColorDb);
            vm.Tolerance = tolerance;
            bool? result = await DialogHelper.ShowDialogAsync(vm);
            if (result == true)
            {
                // The entry is replaced at the same index, so the list order stays as it was.
                int index = Tolerances.IndexOf(tolerance);
                var newTolerance = vm.Tolerance;
                Tolerances[index] = newTolerance;
                // The old tolerance is detached from the edited sample (so it is deleted on save)
                // and the replacement returned by the dialog takes its place.
                if (_colorSample != null && _colorSample.Tolerances.Contains(tolerance))
                {
                    _colorSample.Tolerances.Remove(tolerance);
                    tolerance.ColorSample = null;
                }
                // The replacement is added to the edited sample even when the old tolerance was
                // not in it.
                _colorSample?.Tolerances.Add(newTolerance);
            }
        }

        public void DeleteTolerance(Tolerance tolerance)
        {
            // Removes the tolerance from the shown list and, when the edited sample holds it,
            // unlinks it there too by clearing its sample reference.
            Tolerances.Remove(tolerance);
            if (_colorSample != null && _colorSample.Tolerances.Contains(tolerance))
            {
                _colorSample.Tolerances.Remove(tolerance);
                tolerance.ColorSample = null;
            }
        }
        #endregion Tolerances

        #region INotifyDataErrorInfo Properties

        public IEnumerable GetErrors(string propertyName)
        {
            // A null or empty name returns every property's message list, as a sequence of lists;
            // an unknown property returns null.
            if (string.IsNullOrEmpty(propertyName))
            {
                return _errors.Values;
            }
            else
            {
                if (_errors.ContainsKey(propertyName))
                {
                    return _errors[propertyName];
                }
                else
                {
                    return null;
                }
            }
        }

        public bool HasErrors => _errors.Count > 0;

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        private void SetErrors(string propertyName, List<string> propertyErrors)
        {
            // Removing before adding replaces an existing list, since Dictionary.Add throws on a
            // duplicate key.
            _errors.Remove(propertyName);
            _errors.Add(propertyName, propertyErrors);
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
        }

        private void ClearErrors(string propertyName)
        {
            // The event is raised even when no entry existed, so the view always re-reads that
            // property.
            _errors.Remove(propertyName);
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
        }
        #endregion INotifyDataErrorInfo Properties


    }
}
