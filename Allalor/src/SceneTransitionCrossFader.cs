/*
 * Chooses the cross-fade textures for a screen-to-screen transition. The source screen's entry
 * gives the outgoing texture keyed by the destination, and the destination screen's entry gives
 * the incoming texture keyed by the source.
 */
using UnityStandardAssets.ImageEffects;
using UnityEngine;
using System;

public class SceneTransitionCrossFader : CameraImageCrossFader
{
	[SerializeField]
	private ScreenInOutTextures[] m_FadeTextures;

	private ScreenTexture GetTextureByScreen( ScreenTexture[] aTextures, EScreen aScreenType )
	{
		for( int i = 0; i < aTextures.Length; i++ )
		{
			if( aTextures[i].ScreenType == aScreenType )
			{
				return aTextures[i];
			}
		}
		return null;
	}

	private ScreenInOutTextures GetInOutTexturesByScreen( EScreen aScreenType )
	{
		for( int i = 0; i < m_FadeTextures.Length; i++ )
		{
			if( m_FadeTextures[i].ScreenType == aScreenType )
			{
				return m_FadeTextures[i];
			}
		}
		return null;
	}

	public void SetupTransitionTextures( EScreen aFromScreen, EScreen aToScreen )
	{
		ScreenInOutTextures fromScreenOutTextures = GetInOutTexturesByScreen( aFromScreen );
		ScreenInOutTextures toScreenInTextures = GetInOutTexturesByScreen( aToScreen );

		// Both base-class textures are reset before lookup, so a pair with no configured entry
		// leaves null instead of the previous transition's texture.
		texOut = null;
		if( fromScreenOutTextures != null )
		{
			ScreenTexture screenTextureOut = GetTextureByScreen( fromScreenOutTextures.TexturesOut, aToScreen );
			if( screenTextureOut != null )
			{
				texOut = screenTextureOut.Texture;
			}
		}

		texIn = null;
		if( toScreenInTextures != null )
		{
			ScreenTexture screenTextureIn = GetTextureByScreen( toScreenInTextures.TexturesIn, aFromScreen );
			if( screenTextureIn != null )
			{
				texIn = screenTextureIn.Texture;
			}
		}
	}

	[Serializable]
	public class ScreenTexture
	{
		public EScreen ScreenType;
		public Texture Texture;
	}

	[Serializable]
	public class ScreenInOutTextures
	{
		public EScreen ScreenType;
		public ScreenTexture[] TexturesIn;
		public ScreenTexture[] TexturesOut;
	}
}
