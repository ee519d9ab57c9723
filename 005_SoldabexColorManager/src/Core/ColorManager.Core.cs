/*
 * Defines attributes that link function classes to a setting type, an optional view-model type and
 * brief-view display data. It also defines a JSON-persisted configuration that keeps function
 * settings per catalog, a message that carries a measured sample, and reflection helpers that read
 * those attributes. SystemConfig caches one setting instance per catalog and setting-type full
 * name, and creates a default instance on the first request. GetFunctionSettings walks a function
 * catalog's exports, reads each target type's FunctionSettingAttribute and resolves the matching
 * setting for the current catalog. Save passes the runtime type of every cached setting to the
 * serializer as a known type, so Load must be given those same types to read the file back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.Composition;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.IO;
using Color = Soldabex.Color;
using System.Collections;
using Soldabex.Color;
using Soldabex.Common.Helpers;
using Soldabex.DataCore;
using System.ComponentModel;

namespace Soldabex.ColorManager.Core
{
    /// <summary>
    /// AllowMultiple lets a class carry several of these, but GetFunctionSettingAttribute returns
    /// only the first one it finds.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class FunctionSettingAttribute : Attribute
    {
        public FunctionSettingAttribute(Type settingType, Type viewModelType = null)
        {
            // Trace.Assert only reports through trace listeners, so a type that is not a setting
            // is still stored; SystemConfig.GetFunctionSetting checks again and throws.
            System.Diagnostics.Trace.Assert(typeof(IFunctionSetting).IsAssignableFrom(settingType));

            this.SettingType = settingType;
            this.ViewModelType = viewModelType;
        }

        public Type SettingType { get; }

        public Type ViewModelType { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class BriefViewAttribute : Attribute
    {
        /// <summary>
        /// targetType must not be null because its Name is read; with no display name given, a type
        /// BarView is shown as "BarView".
        /// </summary>
        public BriefViewAttribute(Type targetType, string displayName = null, string icon = null)
        {
            this.TargetType = targetType;
            this.DisplayName = displayName ?? targetType.Name;
            this.Icon = icon;
        }

        public Type TargetType { get; }

        public string DisplayName { get; }

        public string Icon { get; set; }
    }

    /// <summary>
    /// The KnownType entries let the data contract serializer resolve these types wherever they sit
    /// behind a declared type of object or interface.
    /// </summary>
    [DataContract]
    [KnownType(typeof(StandardIlluminant))]
    [KnownType(typeof(StandardObserver))]
    public class SystemConfig
    {
        /// <summary>
        /// The overloads that take no catalog argument use this catalog.
        /// </summary>
        [DataMember]
        public string CurrentCatalog { get; set; } = "Default";

        /// <summary>
        /// Serialized under the name FunctionSettings. The outer key is the catalog name, the inner
        /// key is the setting type's FullName and the value is the live instance.
        /// </summary>
        [DataMember(Name = "FunctionSettings")]
        private Dictionary<string, Dictionary<string, IFunctionSetting>> _functionSettings
            = new Dictionary<string, Dictionary<string, IFunctionSetting>>();

        public SystemConfig()
        {

        }

        public IFunctionSetting GetFunctionSetting(Type settingType)
        {
            return GetFunctionSetting(CurrentCatalog, settingType);
        }

        public T GetFunctionSetting<T>() where T : IFunctionSetting
        {
            return (T)GetFunctionSetting(CurrentCatalog, typeof(T));
        }

        /// <summary>
        /// Returns the cached instance when there is one, and otherwise creates and caches a
        /// default one. Repeated calls for the same catalog and type therefore return the same
        /// object, and changes made to it are what Save writes.
        /// </summary>
        public IFunctionSetting GetFunctionSetting(string catalog, Type settingType)
        {
            if (!typeof(IFunctionSetting).IsAssignableFrom(settingType))
                throw new ArgumentException("\"settingType\" must be implement \"IFunctionSetting\"");

            if (_functionSettings.ContainsKey(catalog) && _functionSettings[catalog].ContainsKey(settingType.FullName))
            {
                return _functionSettings[catalog][settingType.FullName];
            }
            return LoadFromConfigFile(catalog, settingType);
        }

        /// <summary>
        /// No file is read here: the public parameterless constructor is invoked and its result
        /// cached. Without such a constructor, GetConstructor returns null and the Invoke call
        /// throws NullReferenceException.
        /// </summary>
        private IFunctionSetting LoadFromConfigFile(string catalog, Type settingType)
        {
            var setting = (IFunctionSetting)settingType.GetConstructor(new Type[0]).Invoke(null);
            if (!_functionSettings.ContainsKey(catalog))
            {
                _functionSettings[catalog] = new Dictionary<string, IFunctionSetting>();
            }
            _functionSettings[catalog][settingType.FullName] = setting;
            return setting;
        }

        /// <summary>
        /// The query is lazy, so settings are created and cached only when the result is
        /// enumerated. They are always resolved against CurrentCatalog, and functions whose target
        /// type lacks the attribute are skipped.
        /// </summary>
        public IEnumerable<IFunctionSetting> GetFunctionSettings(IFunctionCatalog catalog)
        {
            return catalog.Functions.Select(
                x => new { x.Metadata, Attr = x.Metadata.TargetType.GetFunctionSettingAttribute() })
                .Where(a => a.Attr != null).Select(a => this.GetFunctionSetting(a.Attr.SettingType));
        }

        /// <summary>
        /// Serializes into memory first, then pretty-prints the text with JsonHelper.FormatJson and
        /// overwrites the file at path.
        /// </summary>
        public void Save(string path)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                var knownTypes = new List<Type>();
                foreach (var item in _functionSettings.Values)
                {
                    foreach (var setting in item.Values)
                    {
                        knownTypes.Add(setting.GetType());
                    }
                }
                var serializer = new DataContractJsonSerializer(typeof(SystemConfig), knownTypes);
                serializer.WriteObject(stream, this);
                // The stream must be rewound after WriteObject, or the reader would start at the
                // end and read nothing.
                stream.Seek(0, SeekOrigin.Begin);
                StreamReader reader = new StreamReader(stream);
                File.WriteAllText(path, JsonHelper.FormatJson(reader.ReadToEnd()));
            }
        }

        /// <summary>
        /// knownTypes must include every setting type stored in the file, or reading fails. The
        /// data contract serializer does not run constructors or field initializers, so
        /// CurrentCatalog and the dictionary come only from the file. The "as" cast yields null
        /// when the result is not a SystemConfig.
        /// </summary>
        public static SystemConfig Load(string path, IEnumerable<Type> knownTypes)
        {
            using (var fileStream = File.OpenRead(path))
            {
                var serializer = new DataContractJsonSerializer(typeof(SystemConfig), knownTypes);
                return serializer.ReadObject(fileStream) as SystemConfig;
            }
        }
    }

    public class MeasurementResultMessage
    {
        public MeasurementResultSource Source { get; private set; }

        public ISample Result { get; private set; }

        /// <summary>
        /// The source defaults to PC when the caller gives none.
        /// </summary>
        public MeasurementResultMessage(ISample result, MeasurementResultSource source = MeasurementResultSource.PC)
        {
            this.Result = result;
            this.Source = source;
        }
    }

    public static class ClassAttributeExtensions
    {
        /// <summary>
        /// Builds a TMetadata from the ExportMetadata attributes on the type, inherited ones
        /// included. An instance is created through the parameterless constructor, then each public
        /// property takes the value of the first attribute whose Name equals the property name;
        /// properties with no match keep their defaults. For example, ExportMetadata("Order", 3)
        /// sets a property Order to 3. SetValue throws when the value does not fit the property
        /// type.
        /// </summary>
        public static TMetadata GetMetadata<TMetadata>(this Type type)
        {
            // load additional infomation
            var attributes = type.GetCustomAttributes(typeof(ExportMetadataAttribute), true)
                .OfType<ExportMetadataAttribute>().ToArray();

            var ctor = typeof(TMetadata).GetConstructor(new Type[] { });
            System.Diagnostics.Trace.Assert(ctor != null);
            var meta = ctor.Invoke(null);
            var propertys = typeof(TMetadata).GetProperties();
            foreach (var property in propertys)
            {
                var loadedMeta = attributes.FirstOrDefault(a => a.Name == property.Name);
                if (loadedMeta != null)
                {
                    property.SetValue(meta, loadedMeta.Value);
                }
            }
            return (TMetadata)meta;
        }

        /// <summary>
        /// Never returns null: without a directly declared attribute, a fresh one is returned with
        /// the type's name as display name and no icon.
        /// </summary>
        public static BriefViewAttribute GetBriefViewAttribute(this Type type)
        {
            return type.GetCustomAttributes(typeof(BriefViewAttribute), false)
                .OfType<BriefViewAttribute>().FirstOrDefault() ?? new BriefViewAttribute(type);
        }

        /// <summary>
        /// Returns null when the type itself declares no such attribute; inherited ones are
        /// ignored.
        /// </summary>
        public static FunctionSettingAttribute GetFunctionSettingAttribute(this Type type)
        {
            return type.GetCustomAttributes(typeof(FunctionSettingAttribute), false)
                .OfType<FunctionSettingAttribute>().FirstOrDefault();
        }
    }
}
