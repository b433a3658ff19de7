using UnityEngine;
using UnityEngine.UI;

public class EnterTrigger : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (LevelManager.Instance.isEnding)
        {
        }
    }

    /// <summary>
    /// Only the collider named 主体方块 ends the level; LevelManager reads the flag on every physics
    /// step.
    /// </summary>
    private void OnCollisionEnter2D(Collision2D collision)
    {
        if(!LevelManager.Instance.isEnding)
        {
            if (collision.gameObject.name == "主体方块")
            {
                LevelManager.Instance.isEnding = true;
            }
        }
            
    }
}
