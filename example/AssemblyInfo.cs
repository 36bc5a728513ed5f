using System.Runtime.CompilerServices;

// The tests build their scenes and prefabs with the example's builders.
[assembly: InternalsVisibleTo("Game.Tests")]
