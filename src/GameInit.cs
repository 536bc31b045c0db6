/*
 * Picks a texture scale and matching NGUI atlas and font names from the screen width in pixels,
 * sets tk2d's platform to that scale, logs the choice and loads the next scene.
 */
using UnityEngine;

public class GameInit : MonoBehaviour
{
  public UIAtlas m_UIAtlasReference;
  public string m_szUIAtlasUHD;
  public string m_szUIAtlasHD;
  public string m_szUIAtlasSD;

  public UIFont m_FontReference;
  public string m_szFontUHD;
  public string m_szFontHD;
  public string m_szFontSD;

  public string m_szNextLevel;

  void Awake ()
  {
    print("###Game Init - " + Screen.width + " " + Screen.dpi);

    string szTextureScale, szUIAtlasRef, szFontRef;

    if (Screen.width > 2000)
    {
      szTextureScale = "4x";
      szUIAtlasRef = m_szUIAtlasUHD;
      szFontRef = m_szFontUHD;
    }
    else if (Screen.width > 2000)
    {
      szTextureScale = "2x";
      szUIAtlasRef = m_szUIAtlasHD;
      szFontRef = m_szFontHD;
    }
    else
    {
      szTextureScale = "1x";
      szUIAtlasRef = m_szUIAtlasSD;
      szFontRef = m_szFontSD;
    }

    // Set before LoadLevel below; a width of 2048, for instance, gives 4x.
    tk2dSystem.CurrentPlatform = szTextureScale;

    print("###Game Init - tk2d: " + tk2dSystem.CurrentPlatform + " NGUI: " + szUIAtlasRef + ", " + szFontRef);

    Application.LoadLevel(m_szNextLevel);
  }
}
