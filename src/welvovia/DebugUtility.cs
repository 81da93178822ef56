/*
 * Static helpers that write values to the Unity console: a vector is logged on one line with up to
 * six decimals, and dictionaries and lists are rendered as indented text trees and logged as
 * warnings. The generic and non-generic dictionary implementations and the list implementation
 * call each other recursively, and each nesting level adds TAB to the indent prefix. Values are
 * classified by runtime type name: names containing "Int", or exactly "String" or "Boolean", print
 * their value, names containing "Dictionary" or "List" recurse, and anything else prints only its
 * type name.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

namespace welvovia
{
	public class DebugUtility : MonoBehaviour
	{
        // ============================================================================================

        public static void drawVector3(string header , Vector3 vec )
        {
            // The format "0.######" keeps up to six decimals and drops trailing zeros, so header
            // "pos" with (1.5, 0, −2.25) logs "pos = { x:1.5 y:0 z:-2.25 }".
            Debug.Log(header + " = { " + string.Format("x:{0:0.######} y:{1:0.######} z:{2:0.######}", vec.x, vec.y, vec.z) + " }" );
        }
        
		// ============================================================================================

        public static void debugDrawIDictionary(string name, System.Collections.IDictionary dic)
        {
            string str = debugDrawIDictionaryImp( name, dic );
            Debug.LogWarning( str );
        }

        // ============================================================================================

        public static void debugDrawIDictionary(string name, IDictionary<string,object> dic)
        {
            string str = debugDrawIDictionaryImp( name, dic );
            Debug.LogWarning( str );
        }

        // ============================================================================================

        public static void debugDrawIList(string name, System.Collections.IList list)
        {
            string str = debugDrawIListImp( name, list );
            Debug.LogWarning( str );
        }

        // ============================================================================================

        const string TAB = "      ";

        private static string debugDrawIDictionaryImp(string name, IDictionary<string, object> dic, string depth = "")
        {
            string str = depth + name + " ( Dictionary ) :\n";

            if( dic == null )
            {
                // A null dictionary returns "<name> is null." without the depth prefix, so it
                // prints flush left even when nested.
                return name + " is null.\n";
            }

            foreach (var key in dic.Keys)
            {
                if( dic[key] == null )
                {
                    str += depth + TAB + key.ToString() + " : null\n";
                }
                else
                {
                    Type type = dic[key].GetType();

                    // "Int" matches Int16, Int32, Int64 and the UInt types, but a float is named
                    // Single and a double is named Double, so those print only their type name, as
                    // in "key : Single".
                    if( type.Name.IndexOf( "Int" ) >= 0 || type.Name == "String" || type.Name == "Boolean" )
                    {
                        str += depth + TAB + key.ToString() + " : " + dic[key].ToString() + " ( " + type.Name + " )\n";
                    }
                    else if (type.Name.IndexOf("Dictionary") >= 0)
                    {
                        // Nested dictionaries are passed on as the non-generic IDictionary, so
                        // every deeper level is handled by the non-generic overload; the cast
                        // assumes that a type name containing "Dictionary" means the value
                        // implements IDictionary, and it throws otherwise.
                        System.Collections.IDictionary childDictionary = (System.Collections.IDictionary)dic[key];
                        str += debugDrawIDictionaryImp(key.ToString(), childDictionary, depth + TAB );
                    }
                    else if (type.Name.IndexOf("List") >= 0)
                    {
                        System.Collections.IList childList = (System.Collections.IList)dic[key];
                        str += debugDrawIListImp(key.ToString(), childList, depth + TAB );
                    }
                    else
                    {
                        str += depth + TAB + key.ToString() + " : " + type.Name + "\n";
                    }
                }
            }

            return str;
        }


        // ============================================================================================

        private static string debugDrawIDictionaryImp(string name, System.Collections.IDictionary dic , string depth = "" )
        {
        	// Same rules as the generic overload; keys are printed with ToString, so any key type
        	// works.
        	string str = depth + name + " ( Dictionary ) :\n";
        	
			if( dic == null )
			{
				return name + " is null.\n";
			}
			
			foreach (var key in dic.Keys)
			{			
				if( dic[key] == null )
				{
					str += depth + TAB + key.ToString() + " : null\n";
				}
				else
				{
					Type type = dic[key].GetType();
					
					if(  type.Name.IndexOf( "Int" ) >= 0 || type.Name == "String" || type.Name == "Boolean" )
					{
						str += depth + TAB + key.ToString() + " : " + dic[key].ToString() + " ( " + type.Name + " )\n";
					}
					else if( type.Name.IndexOf( "Dictionary" ) >= 0 )
					{
						System.Collections.IDictionary childDictionary = (System.Collections.IDictionary)dic[key];
						str += debugDrawIDictionaryImp( key.ToString() , childDictionary , depth + TAB );
					}
					else if( type.Name.IndexOf( "List" ) >= 0 )
					{
						System.Collections.IList childList = (System.Collections.IList)dic[key];
						str += debugDrawIListImp( key.ToString() , childList , depth + TAB );
					}
					else
					{
						str += depth + TAB + key.ToString() + " : " + type.Name + "\n";
					}
				}
			}
			
			return str;
        }
        
		// ============================================================================================

        private static string debugDrawIListImp(string name, System.Collections.IList list , string depth = "" )
        {
            string str = depth + name + " ( List ) :\n";

            if( list == null )
            {
                return name + " is null.\n";    
            }

            // Each element is labeled with its index; a list holding 3 at depth "" produces the
            // line "      0 : 3 ( Int32 )". A nested list element is not IDictionary, so it prints
            // through its own ToString instead of recursing.
            for ( int i = 0; i < list.Count; ++i )
            {
                // Dictionary elements are drawn as trees, other elements print their value,
                // and a null element prints as null without indentation.
                System.Collections.IDictionary dic = list[ i ] as System.Collections.IDictionary;
                if( dic == null && list[ i ] != null )
                {
                    str += depth + TAB + i.ToString() + " : " + list[ i ].ToString() + " ( " + list[ i ].GetType().Name + " )\n";
                    continue;
                }
                str += debugDrawIDictionaryImp( i.ToString() , dic , depth + TAB );
            }

            return str;
        }
	}
}
