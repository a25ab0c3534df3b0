// Stand-in for the Rewired plug-in: the scripts only name it in a using line.
namespace Rewired { }
