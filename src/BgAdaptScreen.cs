using UnityEngine;
public class BgAdaptScreen : MonoBehaviour
{
    void Awake()
    {
        // Width is 7.2 units at 720 px wide, scaled with screen width, and height keeps the screen
        // aspect. For example, 1080x1920 gives 10.8 by 19.2.
        gameObject.GetComponent<SpriteRenderer>().size
            = new Vector2(7.2f * Screen.width / 720, (float)Screen.height / Screen.width * 7.2f * Screen.width / 720);
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
