/*
 * Builds a catalogue of effects from the non-abstract Effect types in the loaded assemblies, once,
 * on first use of EffectFactory. Each entry holds a short name, a live instance, default
 * properties and, where one was made, a config dialog. The static constructor fills ScriptEffects,
 * and Create looks up entries by short name.
 */
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.PropertySystem;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
namespace PDNScript
{
    public class ScriptEffect
    {
        public string Name { get; set; }
        public Type EffectType { get; set; }
        public Effect Instance { get; set; }
        public PropertyCollection Defaults { get; set; }
        public EffectConfigDialog Dialog { get; set; }
    }
    public static class EffectFactory
    {
        static EffectFactory()
        {
            var baseType = typeof(Effect);
            // Only assemblies already loaded when the static constructor runs are scanned.
            // LoadableTypes keeps a partly loadable assembly from ending the scan.
            var effectTypes = from assembly in AppDomain.CurrentDomain.GetAssemblies()
                              from type in LoadableTypes(assembly) where baseType.IsAssignableFrom(type) && type.IsAbstract == false
                              select type;
            ScriptEffects = new List<ScriptEffect>();
            foreach (var type in effectTypes)
            {
                // Any exception while building an entry leaves that type out of the list.
                try
                {
                    var effect = new ScriptEffect();
                    // Drops a trailing "Effect" of six characters, so LevelsEffect becomes Levels;
                    // other names stay whole.
                    effect.Name = type.Name.EndsWith("Effect") ? type.Name.Substring(0, type.Name.Length - 6) : type.Name;


                    if (type == typeof(PDNScriptPlugin)) continue;
                    // These two types have internal constructors, which
                    // Activator.CreateInstance(Type) does not find, so they are built directly.
                    if (type == typeof(BlendEffect)) effect.Instance = new BlendEffect();
                    else if (type == typeof(LevelsEffect)) effect.Instance = new LevelsEffect();
                    else if (typeof(PropertyBasedEffect).IsAssignableFrom(type))
                    {
                        effect.Instance = (PropertyBasedEffect)Activator.CreateInstance(type);
                        if (!(effect.Instance is RotateZoomEffect))
                        {
                            effect.Dialog = effect.Instance.CreateConfigDialog();
                        }
                    }
                    else
                    {
                        effect.Instance = (Effect)Activator.CreateInstance(type);
                        effect.Dialog = effect.Instance.CreateConfigDialog();
                        // A non-property-based effect is kept only if its dialog exists and
                        // carries a PropertyBasedEffectConfigToken, whose properties become its
                        // defaults.
                        var token = effect.Dialog != null ? effect.Dialog.EffectToken as PropertyBasedEffectConfigToken : null;
                        if (token == null) continue;
                        effect.Defaults = token.Properties;
                    }
                    // Property-based effects take their defaults from a fresh property collection.
                    // Any effect still without defaults gets an empty collection, so Defaults is
                    // never null for a listed effect.
                    if (effect.Instance is PropertyBasedEffect) effect.Defaults = ((PropertyBasedEffect)effect.Instance).CreatePropertyCollection();
                    effect.Defaults = effect.Defaults ?? new PropertyCollection(new Property[] { });
                    ScriptEffects.Add(effect);
                }
                catch (Exception)
                {

                }
            }
        }
        /// <summary>
        /// The assembly's types, or for one whose types cannot all be loaded, those that can.
        /// </summary>
        private static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }
        public static List<ScriptEffect> ScriptEffects { get; private set; }
        public static Effect Create(string effectName)
        {
            // Names are compared exactly, so if two types share a short name the first one scanned
            // wins. Every call returns the same stored instance rather than a new one.
            ScriptEffect effect = ScriptEffects.FirstOrDefault(se => se.Name == effectName);
            return effect == null ? null : effect.Instance;
        }
    }
}
