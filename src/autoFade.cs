/*
 * Fades this white text out once the device has reported nonzero acceleration on both axes, then
 * deactivates the object. This class never resets the triggers after they reach 1, and alpha falls
 * by one sixth per second, so the fade takes about six seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class autoFade : MonoBehaviour
{
    public int triggerX;
    public int triggerY;
    float alpha;

    void Start()
    {
        triggerX = 0;
        triggerY = 0;
        alpha = 1;
    }

    void Update()
    {
        if (Input.acceleration.x != 0)
        {
            triggerX = 1;
        }
        if (Input.acceleration.y != 0)
        {
            triggerY = 1;
        }

        if (triggerX * triggerY == 1)
        {
            if (alpha > 0f)
            {
                alpha -= 1f / 6 * Time.deltaTime;
            }
            else if (alpha <= 0f)
            {
                alpha = 0;
                gameObject.SetActive(false);
            }
            gameObject.GetComponent<Text>().color = new Color(1, 1, 1, alpha);
        }
    }
}
