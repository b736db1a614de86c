// Namespaces that src/ imports but takes nothing from; a namespace needs one type to exist in the assembly.
namespace UI { internal class Imported { } }
namespace Backbone { internal class Imported { } }
namespace SuperSystems.UnityBackboneSystems { internal class Imported { } }
namespace BrivoBex.Utilities { internal class Imported { } }
