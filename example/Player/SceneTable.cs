// The host's scene table: a scene is the controller class it holds (null: a scene of art alone).
using System;
using System.Collections.Generic;

namespace Player
{
    public static class SceneTable
    {
        public static readonly Dictionary<string, Type> Scenes = new Dictionary<string, Type>
        {
            { "Sample_Additive_CommonBg", null },
        };
    }
}
