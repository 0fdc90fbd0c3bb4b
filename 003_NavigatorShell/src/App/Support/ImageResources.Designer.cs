namespace App.Support
{
  /// <summary>
  ///   A strongly-typed resource class, for looking up localized strings, etc.
  /// </summary>
  // Этот класс создан автоматически классом StronglyTypedResourceBuilder
  // с помощью такого средства, как ResGen или Visual Studio.
  // Для добавления или удаления члена измените файл .ResX и снова запустите ResGen
  // с параметром /str или перестройте свой проект VS.
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  internal class ImageResources {
    
    private static global::System.Resources.ResourceManager resourceMan;
    
    private static global::System.Globalization.CultureInfo resourceCulture;
    
    [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
    internal ImageResources() {
    }
    
    /// <summary>
    ///   Returns the cached ResourceManager instance used by this class.
    /// </summary>
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static global::System.Resources.ResourceManager ResourceManager {
      get {
        if (object.ReferenceEquals(resourceMan, null)) {
          global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("a.Resources", typeof(ImageResources).Assembly);
          resourceMan = temp;
        }
        return resourceMan;
      }
    }
    
    /// <summary>
    ///   Overrides the current thread's CurrentUICulture property for all
    ///   resource lookups using this strongly typed resource class.
    /// </summary>
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static global::System.Globalization.CultureInfo Culture {
      get {
        return resourceCulture;
      }
      set {
        resourceCulture = value;
      }
    }
    
    internal static global::System.Drawing.Bitmap delete {
      get {
        object obj = ResourceManager.GetObject("delete", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
      }
    }
    
    internal static global::System.Drawing.Bitmap item_move_down {
      get {
        object obj = ResourceManager.GetObject("item_move_down", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
      }
    }
    
    internal static global::System.Drawing.Bitmap item_move_up {
      get {
        object obj = ResourceManager.GetObject("item_move_up", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
      }
    }
    
    internal static global::System.Drawing.Bitmap refresh {
      get {
        object obj = ResourceManager.GetObject("refresh", resourceCulture);
        return ((global::System.Drawing.Bitmap)(obj));
      }
    }
  }
}
