// Stand-in for the Revit 2022 host API: Application.OpenSharedParameterFile. Written for this project; not the host's code.
using System.IO;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.ApplicationServices;

public partial class Application
{
    // Null when no file is set, the file does not exist or is not a shared-parameter file.
    public DefinitionFile OpenSharedParameterFile() =>
        string.IsNullOrEmpty(SharedParametersFilename) || !File.Exists(SharedParametersFilename) ? null : DefinitionFile.Read(SharedParametersFilename);
}
