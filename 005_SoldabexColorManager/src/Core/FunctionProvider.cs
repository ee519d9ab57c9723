using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Caliburn.Micro;
using Soldabex.ColorManager.ViewModels;

namespace Soldabex.ColorManager.Core
{
    /// <summary>
    /// Finds the functions, common option pages and flyouts of an assembly by reflection: the function view models
    /// marked [BriefView], the [BriefView] option pages that are no function's setting page, and every flyout. Each
    /// entry is built on first use, with the shell handed to it.
    /// </summary>
    internal sealed class FunctionProvider : IFunctionProvider
    {
        /// <summary>The catalog every function is in (the settings' default catalog name).</summary>
        public const string DefaultCatalogName = "Default";

        public FunctionProvider(Assembly assembly)
        {
            var types = assembly.GetTypes().Where(x => x.IsClass && !x.IsAbstract).ToArray();
            var functions = Entries<IFunctionViewModel>(types.Where(x => x.IsDefined(typeof(BriefViewAttribute), false))).ToArray();
            var settingPages = functions.Select(x => x.Metadata.TargetType.GetFunctionSettingAttribute()?.ViewModelType).ToArray();
            CommonOptions = Entries<IOptionViewModel>(types.Where(x => typeof(OptionBaseViewModel).IsAssignableFrom(x)
                && x.IsDefined(typeof(BriefViewAttribute), false) && !settingPages.Contains(x))).ToArray();
            Flyouts = Entries<IFlyoutViewModel>(types.Where(x => typeof(FlyoutBaseViewModel).IsAssignableFrom(x))).ToArray();
            Catalogs = new[] { new FunctionCatalog(DefaultCatalogName, functions) };
        }

        public IEnumerable<IFunctionCatalog> Catalogs { get; }

        public IEnumerable<Lazy<IOptionViewModel, BriefViewAttribute>> CommonOptions { get; }

        public IEnumerable<Lazy<IFlyoutViewModel, BriefViewAttribute>> Flyouts { get; }

        private static IEnumerable<Lazy<T, BriefViewAttribute>> Entries<T>(IEnumerable<Type> types)
        {
            return types.Where(x => typeof(T).IsAssignableFrom(x))
                .Select(x => new Lazy<T, BriefViewAttribute>(() => Create<T>(x), x.GetBriefViewAttribute()));
        }

        private static T Create<T>(Type type)
        {
            var viewModel = Activator.CreateInstance(type);
            if (viewModel is BaseViewModel screen)
                screen.Shell = IoC.Get<IShell>();
            return (T)viewModel;
        }

        private sealed class FunctionCatalog : IFunctionCatalog
        {
            public FunctionCatalog(string name, IEnumerable<Lazy<IFunctionViewModel, BriefViewAttribute>> functions)
            {
                Name = name;
                Functions = functions.ToArray();
                ActiveFunctions = Functions.ToList();
            }

            public string Name { get; }

            public IEnumerable<Lazy<IFunctionViewModel, BriefViewAttribute>> Functions { get; }

            public ICollection<Lazy<IFunctionViewModel, BriefViewAttribute>> ActiveFunctions { get; }
        }
    }
}
