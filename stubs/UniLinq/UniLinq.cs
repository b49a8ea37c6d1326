// Stand-in for Unity's UniLinq, its copy of LINQ: Game.csproj's global using of System.Linq
// serves the files that name it.
namespace UniLinq
{
}
