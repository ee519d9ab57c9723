/*
 * Immutable pair of a standard illuminant and a standard observer, compared by both members so
 * equal pairs match in lists and hash-based collections. ToString and FromString convert to and
 * from text in the form illuminant name, slash, observer angle. ValidIlluminantObservers lists
 * every combination except those using the AllIlluminantObservers illuminant.
 */
using System;
using System.Linq;
using Soldabex.Color;
using Soldabex.LanguageTrans;

namespace Soldabex.ColorManager.ViewModels.Widgets
{
    internal class IlluminantObserverPair
    {
        /// <summary>
        /// Takes the cross product of every illuminant enum value with every observer enum value,
        /// grouped by illuminant, and leaves out all pairs with the AllIlluminantObservers
        /// illuminant.
        /// </summary>
        public static IlluminantObserverPair[] ValidIlluminantObservers { get; } = Enum.GetValues(typeof(StandardIlluminant)).OfType<StandardIlluminant>()
                .SelectMany(illuminant => Enum.GetValues(typeof(StandardObserver)).OfType<StandardObserver>(), (illuminant, observer) => new { illuminant, observer })
                .Where(pair => pair.illuminant != StandardIlluminant.AllIlluminantObservers)
                .Select(pair => new IlluminantObserverPair(pair.illuminant, pair.observer))
                .ToArray();

        public IlluminantObserverPair(StandardIlluminant illuminant, StandardObserver observer)
        {
            Illuminant = illuminant;
            Observer = observer;
        }

        public StandardIlluminant Illuminant { get; }
        public StandardObserver Observer { get; }

        public override bool Equals(object obj)
        {
            return obj is IlluminantObserverPair pair && Equals(pair);
        }

        protected bool Equals(IlluminantObserverPair other)
        {
            return Illuminant == other.Illuminant && Observer == other.Observer;
        }

        public override int GetHashCode()
        {
            // Mixes both members so that equal pairs give equal hashes, matching Equals.
            return ((int)Illuminant * 397) ^ (int)Observer;
        }

        public override string ToString()
        {
            if (Illuminant == StandardIlluminant.AllIlluminantObservers)
                return "s_AllIlluminantObservers";
            // CIE1931 shows as 2°, and any other observer shows as 10°.
            return $"{Illuminant}/{(Observer == StandardObserver.CIE1931 ? 2 : 10)}°";
        }

        public static IlluminantObserverPair FromString(string name)
        {
            if (name == null)
                return null;
            // Either '/' or ',' separates the parts, and exactly two parts are required. The text
            // ToString returns for AllIlluminantObservers has no separator, so it yields null
            // here.
            var parts = name.Split('/', ',');
            if (parts.Length == 2)
                try
                {
                    // The illuminant name is matched case-sensitively, while the observer text is
                    // upper-cased first, so "cie1964" and "10°" both give CIE1964. An unknown
                    // illuminant name makes Enum.Parse throw, and the catch below turns that into
                    // null.
                    var illuminant = (StandardIlluminant)Enum.Parse(typeof(StandardIlluminant), parts[0].Trim());
                    StandardObserver observer;
                    switch (parts[1].Trim().ToUpper())
                    {
                        case "2°":
                        case "CIE1931":
                            observer = StandardObserver.CIE1931;
                            break;

                        case "10°":
                        case "CIE1964":
                            observer = StandardObserver.CIE1964;
                            break;

                        default: return null;
                    }
                    return new IlluminantObserverPair(illuminant, observer);
                }
                catch (Exception)
                {
                    return null;
                }
            return null;
        }
    }
}
