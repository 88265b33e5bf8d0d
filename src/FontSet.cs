/*
 * Holds a font identifier, base and header fonts, and a no-bold flag.
 */
using UnityEngine;

public class FontSet : MonoBehaviour
{
	public string fontID;
    public Font baseFont;
    public Font headerFont;

    public bool noBold;
}
