namespace Curling09
{
  /// <summary>
  ///   A strongly-typed resource class, for looking up localized strings, etc.
  /// </summary>
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  internal class MedalResources
  {
    private static global::System.Resources.ResourceManager resourceMan;

    private static global::System.Globalization.CultureInfo resourceCulture;

    internal MedalResources()
    {
    }

    /// <summary>
    ///   Returns the cached ResourceManager instance used by this class.
    /// </summary>
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static global::System.Resources.ResourceManager ResourceManager
    {
      get
      {
        if (object.ReferenceEquals(resourceMan, null))
        {
          global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Curling09.MedalResources", typeof(MedalResources).Assembly);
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

    internal static string Description0
    {
      get { return ResourceManager.GetString("Description0", resourceCulture); }
    }

    internal static string Description1
    {
      get { return ResourceManager.GetString("Description1", resourceCulture); }
    }

    internal static string Description10
    {
      get { return ResourceManager.GetString("Description10", resourceCulture); }
    }

    internal static string Description11
    {
      get { return ResourceManager.GetString("Description11", resourceCulture); }
    }

    internal static string Description12
    {
      get { return ResourceManager.GetString("Description12", resourceCulture); }
    }

    internal static string Description13
    {
      get { return ResourceManager.GetString("Description13", resourceCulture); }
    }

    internal static string Description14
    {
      get { return ResourceManager.GetString("Description14", resourceCulture); }
    }

    internal static string Description15
    {
      get { return ResourceManager.GetString("Description15", resourceCulture); }
    }

    internal static string Description16
    {
      get { return ResourceManager.GetString("Description16", resourceCulture); }
    }

    internal static string Description17
    {
      get { return ResourceManager.GetString("Description17", resourceCulture); }
    }

    internal static string Description18
    {
      get { return ResourceManager.GetString("Description18", resourceCulture); }
    }

    internal static string Description19
    {
      get { return ResourceManager.GetString("Description19", resourceCulture); }
    }

    internal static string Description2
    {
      get { return ResourceManager.GetString("Description2", resourceCulture); }
    }

    internal static string Description3
    {
      get { return ResourceManager.GetString("Description3", resourceCulture); }
    }

    internal static string Description4
    {
      get { return ResourceManager.GetString("Description4", resourceCulture); }
    }

    internal static string Description5
    {
      get { return ResourceManager.GetString("Description5", resourceCulture); }
    }

    internal static string Description6
    {
      get { return ResourceManager.GetString("Description6", resourceCulture); }
    }

    internal static string Description7
    {
      get { return ResourceManager.GetString("Description7", resourceCulture); }
    }

    internal static string Description8
    {
      get { return ResourceManager.GetString("Description8", resourceCulture); }
    }

    internal static string Description9
    {
      get { return ResourceManager.GetString("Description9", resourceCulture); }
    }

    internal static string Name0
    {
      get { return ResourceManager.GetString("Name0", resourceCulture); }
    }

    internal static string Name1
    {
      get { return ResourceManager.GetString("Name1", resourceCulture); }
    }

    internal static string Name10
    {
      get { return ResourceManager.GetString("Name10", resourceCulture); }
    }

    internal static string Name11
    {
      get { return ResourceManager.GetString("Name11", resourceCulture); }
    }

    internal static string Name12
    {
      get { return ResourceManager.GetString("Name12", resourceCulture); }
    }

    internal static string Name13
    {
      get { return ResourceManager.GetString("Name13", resourceCulture); }
    }

    internal static string Name14
    {
      get { return ResourceManager.GetString("Name14", resourceCulture); }
    }

    internal static string Name15
    {
      get { return ResourceManager.GetString("Name15", resourceCulture); }
    }

    internal static string Name16
    {
      get { return ResourceManager.GetString("Name16", resourceCulture); }
    }

    internal static string Name17
    {
      get { return ResourceManager.GetString("Name17", resourceCulture); }
    }

    internal static string Name18
    {
      get { return ResourceManager.GetString("Name18", resourceCulture); }
    }

    internal static string Name19
    {
      get { return ResourceManager.GetString("Name19", resourceCulture); }
    }

    internal static string Name2
    {
      get { return ResourceManager.GetString("Name2", resourceCulture); }
    }

    internal static string Name3
    {
      get { return ResourceManager.GetString("Name3", resourceCulture); }
    }

    internal static string Name4
    {
      get { return ResourceManager.GetString("Name4", resourceCulture); }
    }

    internal static string Name5
    {
      get { return ResourceManager.GetString("Name5", resourceCulture); }
    }

    internal static string Name6
    {
      get { return ResourceManager.GetString("Name6", resourceCulture); }
    }

    internal static string Name7
    {
      get { return ResourceManager.GetString("Name7", resourceCulture); }
    }

    internal static string Name8
    {
      get { return ResourceManager.GetString("Name8", resourceCulture); }
    }

    internal static string Name9
    {
      get { return ResourceManager.GetString("Name9", resourceCulture); }
    }
  }
}
