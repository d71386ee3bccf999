/*
 * Serializable preset: name, brightness and contrast as raw slider values, gamma, and an optional
 * hotkey. The JSON constructor rebuilds it on load. The other constructor copies a PresetSource,
 * taking the name from its Name property and sharing the same HotkeySetting object rather than
 * copying it.
 */
using System.Text.Json.Serialization;

namespace JGamma.Settings
{
    public class GammaSetting
    {
        public string Name { get; set; }
        public double Brightness { get; set; }
        public double Contrast { get; set; }
        public double Gamma { get; set; }
        public HotkeySetting Hotkey { get; set; }

        [JsonConstructor]
        public GammaSetting(string name, double brightness, double contrast, double gamma, HotkeySetting hotkey)
        {
            Name = name;
            Brightness = brightness;
            Contrast = contrast;
            Gamma = gamma;
            Hotkey = hotkey;
        }

        public GammaSetting(PresetSource preset)
        {
            Name = preset.Name;
            Brightness = preset.Setting.Brightness;
            Contrast = preset.Setting.Contrast;
            Gamma = preset.Setting.Gamma;
            Hotkey = preset.Setting.Hotkey;
        }
    }
}
