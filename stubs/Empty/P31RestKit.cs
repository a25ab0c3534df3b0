// Stand-in for the P31RestKit plug-in: the scripts only name it in a using line.
namespace P31RestKit { }
