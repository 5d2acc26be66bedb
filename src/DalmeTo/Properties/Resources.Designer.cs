namespace DalmeTo.Properties
{
    /// <summary>
    /// Строго типизированный класс ресурсов для поиска локализованных строк и т.д.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("DalmeTo.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static System.Drawing.Bitmap icon1
        {
            get
            {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("icon1", resourceCulture)));
            }
        }

        internal static System.Drawing.Bitmap icon2
        {
            get
            {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("icon2", resourceCulture)));
            }
        }

        internal static System.Drawing.Bitmap icon3
        {
            get
            {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("icon3", resourceCulture)));
            }
        }

        internal static System.Drawing.Bitmap icon4
        {
            get
            {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("icon4", resourceCulture)));
            }
        }

        internal static System.Drawing.Bitmap icon1_32
        {
            get
            {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("icon1_32", resourceCulture)));
            }
        }

        internal static System.Drawing.Bitmap icon2_32
        {
            get
            {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("icon2_32", resourceCulture)));
            }
        }

        internal static System.Drawing.Bitmap icon3_32
        {
            get
            {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("icon3_32", resourceCulture)));
            }
        }

        internal static System.Drawing.Bitmap icon4_32
        {
            get
            {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("icon4_32", resourceCulture)));
            }
        }
    }
}
