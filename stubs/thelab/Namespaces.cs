// Stand-in for the thelab namespaces the game imports but takes nothing from.
namespace thelab.ui { }
namespace thelab.util { }
namespace thelab.toplist { }
namespace thelab.scripting { }
namespace thelab.scripting.variable { }
