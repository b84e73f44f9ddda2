namespace NationalInstruments.Internal 
{  
  #pragma warning disable 1591
  #pragma warning restore 1591

  internal class NIAssemblyInfo
  {
    #pragma warning restore 1591
    public const string Version = "24.0.0.0";
    #pragma warning restore 1591
    public const string ReadableFileVersion = "24.0.0f353";
    #pragma warning restore 1591
    public const string FileVersion = "24.0.0.49505";
    #pragma warning restore 1591
    public const string ProductVersion = "2024 Q1";
    #pragma warning restore 1591
    public const int FileBuildYear = 2024;
  }
}
