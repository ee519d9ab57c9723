using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Caliburn.Micro;
using MahApps.Metro.Controls;
using Soldabex.ColorDb;
using Soldabex.DataCore;
using Soldabex.InstrumentCore;

namespace Soldabex.ColorManager.Core
{
    /// <summary>
    /// The main window's view model as the screens see it: the settings, the messages, the instrument, the colour
    /// database, the flyouts and the dialogs.
    /// </summary>
    public interface IShell
    {
        SystemConfig SystemConfig { get; }

        IEventAggregator EventAggregator { get; }

        IDensitometer Densitometer { get; }

        ColorDbContext ColorDb { get; }

        IWindowManager WindowManager { get; }

        IFunctionCatalog CurrentCatalog { get; }

        /// <summary>Measures with the instrument, showing progress on the view registered for dialogContext.</summary>
        Task<ISample> DoMeasurement(object dialogContext);

        void ToggleFlyout<T>() where T : IFlyoutViewModel;

        T GetFlyoutViewModel<T>();

        Task ShowInformationAsync(string title, string message);

        Task ShowWarningAsync(string title, string message);

        Task ShowErrorAsync(string title, string message, Exception ex = null);
    }

    /// <summary>The functions (grouped in catalogs), the common option pages and the flyouts the program offers.</summary>
    public interface IFunctionProvider
    {
        IEnumerable<IFunctionCatalog> Catalogs { get; }

        IEnumerable<Lazy<IOptionViewModel, BriefViewAttribute>> CommonOptions { get; }

        IEnumerable<Lazy<IFlyoutViewModel, BriefViewAttribute>> Flyouts { get; }
    }

    /// <summary>A job template: its functions, of which the active ones are listed in the shell.</summary>
    public interface IFunctionCatalog
    {
        string Name { get; }

        IEnumerable<Lazy<IFunctionViewModel, BriefViewAttribute>> Functions { get; }

        ICollection<Lazy<IFunctionViewModel, BriefViewAttribute>> ActiveFunctions { get; }
    }

    public interface IFunctionViewModel
    {
        string CatalogName { get; set; }
    }

    /// <summary>A function that measures by itself when the shell's Measure button is pressed.</summary>
    public interface IHandleMeasurement
    {
        void DoMeasurement();
    }

    public interface IOptionViewModel
    {
        string DisplayName { get; }
    }

    public interface IFlyoutViewModel
    {
        bool IsOpen { get; set; }

        Position Position { get; }
    }

    public interface IButtonModel
    {
        object Content { get; }

        string Tooltip { get; }

        ICommand Command { get; }
    }

    /// <summary>A function's settings, kept per catalog in <see cref="SystemConfig"/>.</summary>
    public interface IFunctionSetting
    {
    }

    public enum MeasurementResultSource
    {
        PC,
        Instrument
    }

    // The typed job and ΔE settings name these types, but no code names their values.
    public enum JobTypeFormulaPair { }

    public enum FormulaColorimetricMeasure { }

    public enum FormulaSubstrateUsed { }

    public enum FormulaInksUsed { }

    public enum DeltaEFormulas { }
}
