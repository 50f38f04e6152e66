// Stand-in for the Revit 2022 host API: assembly attributes. Written for this project; not the host's code.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("RevitAPIUI")]
[assembly: InternalsVisibleTo("AdWindows")]
