/*
 * Holds one collectible key item's names and info text, activation script, model and textures,
 * world position and collected flag, with no behaviour of its own.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FenriTro.Map
{
	public class CriticalItem
	{
		public string systemName;
    	public string displayName;
    	public string displayInformation;
		public FenriTro.Script.EscapeEngineScript activationScript;
	
		public Model myModel;
		
		//diffuse map
		public Texture2D tex_DiffuseMap;

		//normal map
		public Texture2D tex_NormalMap;

		public Vector3 position;
		
		//has the critical item been collected?
		public bool bCollected;

		public CriticalItem()
		{
		}
	}
}
