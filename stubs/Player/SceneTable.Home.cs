// The player's scene table, Home: HomeScene.
using UnityEngine;

namespace Player
{
    public partial class SceneTable
    {
        [Scene]
        void HomeScene()
        {
            var canvas = Canvas();
            Add<BaseHomeSceneManager>("HomeSceneManager", canvas);
        }
    }
}
