/*
 * Lets the player pick a car color by dragging on a textured panel. While the mouse is held, a ray
 * from the UI camera that hits the panel collider moves the picker marker there. The hit is turned
 * into texture coordinates and the sampled pixel is sent to the CarEditor. hittingThing remembers
 * that a drag touched the panel, so on release the buy-color button can reappear.
 */
using UnityEngine;


public class ColorPicker : MonoBehaviour
{
    public Transform picker;
    public Camera UICam;
    public GameObject pickerCollision;
    public Vector2 pickerSize;
    public Texture2D pickerTex;
    public CarEditor editor;
    public GameObject buyColor;
    bool hittingThing;
    Color pickerColor;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

        if (Input.GetMouseButton(0))
        {
            Ray ray = UICam.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            // The ray is limited to 100 units; hits on any collider other than pickerCollision are
            // ignored.
            if (Physics.Raycast(ray, out hit, 100))
            { //if ray hits collider
                if (hit.collider.gameObject == pickerCollision)
                { //if ray hits picker
                    picker.position = hit.point;
                    // The marker's local position is read after moving it, so the coordinates are
                    // relative to the panel's own centered space.
                    Vector3 localPos = picker.localPosition;
                    // Local coordinates run from minus half to plus half of pickerSize; shifting
                    // by half and dividing maps them to 0..1, e.g. size 2 and x 0.5 gives
                    // (0.5+1)/2 = 0.75.
                    Vector2 newCoord = new Vector2((localPos.x + (pickerSize.x / 2)) / pickerSize.x, (localPos.y + (pickerSize.y / 2)) / pickerSize.y);

                    Vector2 pixelSize = new Vector2(pickerTex.width, pickerTex.height);

                    // The 0..1 coordinates are scaled by the texture size and rounded to a pixel,
                    // e.g. 0.75 on a 256-wide texture samples column 192.
                    pickerColor = pickerTex.GetPixel(Mathf.RoundToInt(pixelSize.x * newCoord.x), Mathf.RoundToInt(pixelSize.y * newCoord.y));
                    hittingThing = true;
                    // The buy button stays hidden for the whole drag, and ColorChange is called on
                    // every frame of it, not only on release.
                    buyColor.SetActive(false);
                    editor.ColorChange(pickerColor);
                }
            }
        }
        if (Input.GetMouseButtonUp(0) && hittingThing)
        {
            hittingThing = false;
            // On release the buy button returns unless the editor's cGO is the decal button.
            if (editor.cGO != editor.decalButton)
            {
                buyColor.SetActive(true);
            }
        }
    }
}
