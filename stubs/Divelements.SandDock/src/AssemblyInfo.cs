// Stand-in for the Divelements SandDock docking library (not available): assembly attributes.
using System.Windows;

[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
