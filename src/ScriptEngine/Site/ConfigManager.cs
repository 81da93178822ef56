/*
 * Site-level declarations: an IController with OnAwake and OnStart(Config), and setting enums for
 * language, script file format, Live2D script style and menu pattern.
 */
using UnityEngine;

using ScriptEngine;

namespace ScriptEngine.Site
{
    // CONTROLLER
    public interface IController {
    	void OnAwake();
    	void OnStart(Config c);
    }

    // site setting enums
    public enum Language {
    	JAPANESE,
    	ENGLISH
    }

    public enum ScriptFileFormat {
    	BYTES,
    	XML,
    	JSON
    }

    public enum Live2DScriptFormat {
    	NOT_USE,
    	OLD_TYPE,
    	THREE_CHARAS
    }

    public enum MenuPattern {
    	SLIDE,
    	POPUP
    }
}
