// Stand-in for the TurboSlice asset: cuts a sprite object into pieces. Here a piece is a whole clone of
// the object, set a little apart from the others; the original object is destroyed.
using UnityEngine;

public class TurboSlice
{
    public static readonly TurboSlice instance = new TurboSlice();

    // Cuts target along the line from start to end (screen points of camera): one piece on each side.
    public GameObject[] splitByLine(GameObject target, Camera camera, Vector3 start, Vector3 end)
    {
        Vector3 along = camera.ScreenToWorldPoint(end) - camera.ScreenToWorldPoint(start);
        Vector3 side = new Vector3(-along.y, along.x, 0f).normalized * 0.1f;
        GameObject[] pieces = new GameObject[] { Piece(target, side), Piece(target, -side) };
        Object.Destroy(target);
        return pieces;
    }

    // Breaks target into the given number of pieces, spread on a small circle around it.
    public GameObject[] shatter(GameObject target, int count)
    {
        GameObject[] pieces = new GameObject[count];
        for (int i = 0; i < count; i++)
        {
            float angle = 2f * Mathf.PI * i / count;
            pieces[i] = Piece(target, new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0f) * 0.1f);
        }
        Object.Destroy(target);
        return pieces;
    }

    static GameObject Piece(GameObject target, Vector3 offset)
    {
        GameObject piece = (GameObject)Object.Instantiate(target, target.transform.position + offset, target.transform.rotation);
        piece.transform.localScale = target.transform.lossyScale;
        return piece;
    }
}
