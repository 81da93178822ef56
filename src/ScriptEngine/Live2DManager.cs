/*
 * Keeps one eagerly created instance, reached through GetInstance or I, that records whether the
 * Live2D library has been initialised.
 */
using live2d;
using UnityEngine;

namespace ScriptEngine
{
    public class Live2DManager
    {
        private static Live2DManager instance = new Live2DManager();
        private bool libInit;
        private Live2DManager()
        {
            libInit = false;
        }

        public static Live2DManager GetInstance()
        {
            return instance;
        }
        public static Live2DManager I
        {
            get
            {
                return Live2DManager.instance;
            }
        }

        public bool Live2DLibInit
        {
            get
            {
                return libInit;
            }
            set
            {
                libInit = value;
            }
        }

        /// <summary>
        /// Calls Live2D.init only while the flag is clear and returns true only in that case;
        /// DisposeLive2D checks the same flag and reports whether it disposed.
        /// </summary>
        public bool InitLive2D()
        {
            if (!Live2DLibInit)
            {
                Live2D.init();
                Live2DLibInit = true;
                return true;
            }
            return false;
        }

        public bool DisposeLive2D()
        {
            if (Live2DLibInit)
            {
                Live2D.dispose();
                return true;
            }
            return false;
        }
    }
}
