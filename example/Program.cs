// The host's part (what Unity does with the first scene): make "Main" the active scene, create the game's start
// object, run frames of the stand-in engine for a few seconds of game time, then quit. The game's log is printed.
using UnityEngine;
using UnityEngine.SceneManagement;

SceneManager.LoadScene("Main");
new GameObject("GameLauncher").AddComponent<GameLauncher>();
for (var i = 0; i < 150; i++)
{
    Engine.Frame(1f / 30);
}
Application.Quit();
