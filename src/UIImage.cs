/*
 * An Image whose hit test can follow a PolygonCollider2D outline on the same object instead of its
 * rectangle, and which can build a mask texture with rectangular holes for its material. Without a
 * collider, raycasts fall back to the default Image test.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIImage : Image
{
    private PolygonCollider2D polygonCollider;
    private Texture2D hollowTex;

	protected override void Awake()
	{
		base.Awake();
        polygonCollider = GetComponent<PolygonCollider2D>();
	}

    public override bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
    {
        if (polygonCollider == null)
        {
            return base.IsRaycastLocationValid(screenPoint, eventCamera);
        }
        return intersect(screenPoint, polygonCollider.points, eventCamera);
    }

    bool intersect(Vector2 target, Vector2[] points,Camera eventCamera)
    {
		// Counts how often the segment from a far point to the touch point crosses the polygon's
		// edges, and an odd count means inside. The collider points are compared with the touch
		// point in the rect's local space.
		Vector2 a = new Vector2(-10000,-10000);
		Vector2 b;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, target, eventCamera, out b);
        int count = 0;
		for (int i = 0; i!=points.Length;i++ )
		{
			Vector2 c = points[i];
			Vector2 d = i == points.Length - 1 ? points[0] : points[i+1];
			if (intersectLine(a, b, c, d))
			{
				count++;
			}
		}
		return (count&1)==1;
    }

	bool intersectLine(Vector2 a,Vector2 b,Vector2 c,Vector2 d)
	{
		float z1 = Vector3.Cross(c - a, d - a).z;
		float z2 = Vector3.Cross(c - b, d - b).z;
		float z3 = Vector3.Cross(a - c, b - c).z;
		float z4 = Vector3.Cross(a - d, b - d).z;
		// The signs must be strictly opposite, so segments that only touch or are collinear do not
		// count as crossing.
		return z1 * z2 < 0 && z3 * z4 < 0;
	}

	public void setHollws(Rect[] hollows)
	{
		// The mask of an earlier call is released.
		if (hollowTex != null)
			Destroy(hollowTex);
		Texture2D tex = hollowTex = new Texture2D((int)rectTransform.sizeDelta.x, (int)rectTransform.sizeDelta.y, TextureFormat.Alpha8, false);
		Color fc = new Color(0, 0, 0, 1f);
		Color[] fca = new Color[tex.width * tex.height];
		for(int i = 0;i!=fca.Length;i++)
		{
			fca[i] = fc;
		}
		tex.SetPixels(0, 0, tex.width, tex.height, fca);
		for(int i = 0;i!=hollows.Length;i++)
		{
			Rect hollow = hollows[i];
			Color[] ca = new Color[tex.width * tex.height];
			// Each hollow's x,y is a centre measured from the texture centre and is clamped to the
			// texture. For a 200x100 texture, x 10, y 0, width 40 and height 20 give pixels
			// 90..130 across and 40..60 up.
			hollow = Rect.MinMaxRect(Mathf.Max(hollow.x-hollow.width/2+tex.width/2,0), Mathf.Max(hollow.y-hollow.height/2+tex.height/2,0), Mathf.Min(hollow.x + hollow.width/2 + tex.width / 2,tex.width), Mathf.Min(hollow.y + hollow.height/2 + tex.height / 2, tex.height));
			tex.SetPixels((int)hollow.xMin, (int)hollow.yMin, (int)hollow.width, (int)hollow.height, ca);
			tex.Apply();
		}
		material.SetTexture("_HollowTex", tex);
	}
}
