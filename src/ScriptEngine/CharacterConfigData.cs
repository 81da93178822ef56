/*
 * Builds a character description from a JSON string. Load deserializes it with MiniJson and hands
 * the dictionary to SetConfig, which resets every field and then fills name, model, textures, idle
 * motion, physics and layout in turn. Each private setter catches its own exceptions and only
 * logs, so a missing or malformed entry leaves that field at its reset value while the others
 * still load. The texture accessors likewise return null rather than throwing for a bad index.
 */
using System.IO;
using System.Collections.Generic;
using SolteDor;

namespace ScriptEngine
{
	public class CharacterConfigData
	{
		const string NAME = "name";
		const string ID = "id";
		const string MODEL = "model";
		const string TEXTURES = "textures";
		const string PHYSICS = "physics";
		const string LAYOUT = "layout";

		string name;
		string modelName;
		string physicsName;
		string idolMotion;
		UnityEngine.Rect layout;
		List<string> textureNameList = new List<string>();	

        public CharacterConfigData()
        {

        }

		public int	TextureNum{ get { return textureNameList.Count; } }

		public string GetName(){ return name; }
		public string GetModelName(){ return modelName; }
		public string GetPhysicsName(){ return physicsName; }
		public void SetPhysicsName( string _name ) { physicsName = _name; }

		public int GetTextureNum()
		{
			return textureNameList.Count;
		}

		/// <summary>
		/// An index outside 0 to TextureNum-1 throws inside the try, is logged and yields null.
		/// </summary>
		public string GetTextureName(int index)
		{
			try{ return textureNameList[index]; }
			catch{ UnityEngine.Debug.Log("ThisJsonData is Not Texture. "+index ); } 

			return null;
		}

		public string GetTextureNameWithoutExtension(int index)
		{
			try{ return System.IO.Path.GetFileNameWithoutExtension( textureNameList[index] ); }
			catch{ UnityEngine.Debug.Log("ThisJsonData is Not Texture." ); } 

			return null;
		}

		public string GetTextureNameExtension(int index)
		{
			try{ return System.IO.Path.GetExtension( textureNameList[index] ); }
			catch{ UnityEngine.Debug.Log("ThisJsonData is Not Texture." ); } 

			return null;
		}

		public string GetIdolMotion() { return idolMotion; }
		public void SetIdolMotion( string _name ) { idolMotion = _name; }

		public UnityEngine.Rect GetLayout() { return layout; }

		public static CharacterConfigData Load( string json )
		{
			// If the text is not a JSON object, the cast gives null and SetConfig returns at once.
			// The config then keeps its field defaults, including an all-zero layout rather than
			// the reset one.
			Dictionary<string, object> jsonData = MiniJson.Deserialize (json) as Dictionary<string, object>;

			CharacterConfigData config = new CharacterConfigData();
			config.SetConfig( jsonData );
			return config;
		}
			
		public void SetConfig(Dictionary<string, object> json)
		{
			if (json == null ) { return; }

			// Clearing first matters because SetTexture appends, so a second SetConfig call would
			// otherwise keep the previous textures.
			DisposeConfig();
			SetName( json );
			SetModelName( json );
			SetTexture( json );
			SetIdolMotion( json );
			SetPhysicsName( json );
			SetLayout( json );
		}

		void SetName(Dictionary<string, object> json)
		{
			try{  name = json[NAME].ToString(); }
			catch{ UnityEngine.Debug.Log("ThisJsonData is Not Name." ); } 
		}

		void SetModelName(Dictionary<string, object> json)
		{
			try{ modelName = json[MODEL].ToString(); }
			catch{ UnityEngine.Debug.Log("ThisJsonData is Not Model." ); } 
		}

		void SetTexture(Dictionary<string, object> json)
		{
			// Names added before an exception stay in the list, so a bad element partway through
			// leaves a partial list.
			try
			{
				List<object> textureList = json[TEXTURES] as List<object>;
				if( textureList == null ) { return; }

				int numTexture = textureList.Count;
				for (int  i = 0;  i < numTexture; i++) 
				{
					string textureName = textureList[i].ToString();

					textureNameList.Add( textureName );
				}
			}
			catch{ UnityEngine.Debug.Log("ThisJsonData is Not Texture." ); } 
		}

		void SetPhysicsName(Dictionary<string, object> json)
		{
			try
			{
				List<object> physicsList = json[PHYSICS] as List<object>;
				// Accepts either an array, taking its first element, or a single value converted
				// with ToString.
				if( physicsList != null && physicsList.Count > 0 ) {
					physicsName = physicsList[0].ToString();
				} else {
					physicsName = json[PHYSICS].ToString();
				}
			}
			catch{ UnityEngine.Debug.Log("ThisJsonData is Not Physics." ); } 
		}
		
		void SetIdolMotion(Dictionary<string, object> json)
		{
			try
			{
				// A flat "motion.idol" key wins over the nested form. Otherwise the first entry of
				// motions.idol is used, and a missing key there is caught and leaves idolMotion
				// null.
				if (json.ContainsKey("motion.idol")) {
					idolMotion = json["motion.idol"].ToString();
				} else {
					Dictionary<string, object> motions = json["motions"] as Dictionary<string, object>;
					List<object> idolList = motions["idol"] as List<object>;
					if( idolList != null && idolList.Count > 0 ) {
						idolMotion = idolList[0].ToString();
					}
				}
			}
			catch{ UnityEngine.Debug.Log("ThisJsonData is Not idol motion." ); } 
		}

		void SetLayout(Dictionary<string, object> json)
		{
			try
			{
				if (json.ContainsKey(LAYOUT) == false) { return; }
				Dictionary<string, object> layoutData = json[LAYOUT] as Dictionary<string, object>;

				// The rectangle's x comes from center_x. Fields are parsed one by one, so if
				// height fails, x, y and width keep their new values while height stays at 1.
				layout.x = float.Parse(layoutData["center_x"].ToString());
				layout.y = float.Parse (layoutData["y"].ToString());
				layout.width  = float.Parse (layoutData["width"].ToString());
				layout.height = float.Parse (layoutData["height"].ToString());
			}
			catch{ UnityEngine.Debug.Log("ThisJsonData is Not Layout." ); } 
		}

		public void DisposeConfig()
		{
			textureNameList.Clear();

			name         = null;
			modelName    = null;
			physicsName  = null;

			// The reset layout is x 0, y 0, width 1, height 1, which a config without a layout key
			// keeps.
			layout = new UnityEngine.Rect(0f, 0f, 1f, 1f );
			idolMotion = null;
		}
	}
}
