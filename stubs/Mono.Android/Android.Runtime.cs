// Stand-in for the Android platform assembly (Mono.Android), which this machine cannot have:
// only the Android.Runtime members that src/Resource.cs uses.
using System;

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Assembly)]
    public class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string fullName)
        {
        }

        public bool IsApplication { get; set; }
    }

    public static class ResourceIdManager
    {
        /// <summary>
        /// There is no Android resource table here, so the designer's ids keep their values.
        /// </summary>
        public static void UpdateIdValues()
        {
        }
    }
}
