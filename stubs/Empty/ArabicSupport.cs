// Stand-in for the ArabicSupport plug-in: the scripts only name it in a using line.
namespace ArabicSupport { }
