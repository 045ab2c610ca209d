/*
 * Supplies a DescriptionAttribute text that is looked up in a resource type by key each time
 * Description is read.
 */
using System.ComponentModel;
using System.Resources;

namespace CyleRix.Utility.EnumExtension {
    public class LocalizedDescriptionAttribute : DescriptionAttribute {
        private readonly string _resourceKey;
        private ResourceManager _resourceManager;

        public LocalizedDescriptionAttribute(string resourceKey, System.Type resourceType) {
            this._resourceManager = new ResourceManager(resourceType);
            this._resourceKey = resourceKey;
        }

        /// <summary>
        /// Builds the key from the enum's type name and member, so Color.Red becomes "Color_Red".
        /// </summary>
        public LocalizedDescriptionAttribute(object e, System.Type resourceType)
            : this(EnumConcat(e), resourceType) {
        }

        public override string Description {
            get {
                var displayName = this._resourceManager.GetString(this._resourceKey);

                // A missing or blank resource shows the key as "[[Color_Red]]".
                return string.IsNullOrWhiteSpace(displayName) ? string.Format("[[{0}]]", this._resourceKey) : displayName;
            }
        }

        private static string EnumConcat(object e) => e.GetType().Name + "_" + e.ToString();
    }
}
