// Stand-in for the Backbone SDK namespaces that the game only imports. A namespace is seen from another assembly only
// when it holds a type, so each holds one empty internal type.
namespace Nornevia.Backbone.Scheduling { internal class Imported { } }
namespace Nornevia.Backbone.Leaderboards { internal class Imported { } }
namespace Nornevia.Backbone.Votings { internal class Imported { } }
