/*
 * Holds one static method that takes a title, JSON text and an optional Unity title color.
 */
using UnityEngine;

public class JsonDisplay {

    // --------------------------------------
    #region PUBLIC METHODS

    public static void DisplayJson( string title, string json, Color? titleColor = null ){

    }

    #endregion

}
