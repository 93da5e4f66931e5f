using System.Configuration;

namespace MagicCells.Properties
{
    internal sealed partial class Settings
    {
        /// <summary>
        /// Mono's LocalFileSettingsProvider writes a value that was not set in this instance
        /// as empty, so an untouched "localhost" would come back as "". Setting every value
        /// first makes Save write them all as they are.
        /// </summary>
        public override void Save()
        {
            foreach (SettingsProperty p in Properties)
                this[p.Name] = this[p.Name];
            base.Save();
        }
    }
}
