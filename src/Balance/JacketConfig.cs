/*
 * Maps outerwear to its jacket textures: the jacket texture, the snow texture and two normal maps.
 * Each getter takes the first entry whose Jacket equals the given outerwear and returns one of its
 * textures, or null when no entry matches.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Balance
{
	public class JacketConfig : BalanceObject<JacketConfig>
	{
		[System.Serializable]
		public class JacketItem
		{
			public Outerwear Jacket { get; private set; }
			public AssetRef<Texture> JacketTex { get; private set; }
			public AssetRef<Texture> SnowTex { get; private set; }
			public AssetRef<Texture> Normal { get; private set; }
			public AssetRef<Texture> FrostNormal { get; private set; }
		}

		[SerializeField]
		List<JacketItem> jackets;

		public Texture GetJacketTexture(Outerwear outerwear)
		{
			// List.Find scans in order, so if an outerwear is listed twice the earlier entry wins.
			var jacketItem = jackets.Find(jacket => jacket.Jacket == outerwear);
			
			if (jacketItem != null)
			{
				return jacketItem.JacketTex;
			}

			return null;
		}

		public Texture GetSnowTexture(Outerwear outerwear)
		{
			var jacketItem = jackets.Find(jacket => jacket.Jacket == outerwear);

			if (jacketItem != null)
			{
				return jacketItem.SnowTex;
			}

			return null;
		}

		public Texture GetNormalMap(Outerwear outerwear)
		{
			var jacketItem = jackets.Find(jacket => jacket.Jacket == outerwear);

			if (jacketItem != null)
			{
				return jacketItem.Normal;
			}

			return null;
		}

		public Texture GetFrostNormalMap(Outerwear outerwear)
		{
			var jacketItem = jackets.Find(jacket => jacket.Jacket == outerwear);

			if (jacketItem != null)
			{
				return jacketItem.FrostNormal;
			}

			return null;
		}
	}
}
