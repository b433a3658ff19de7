using UnityEngine;

public class AudioList : MonoBehaviour
{
    public AudioClip[] audioList;
    public bool isOver;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (!GetComponent<AudioSource>().isPlaying)
        {
            isOver = true;
        }

        // isOver can also be set from outside to force a new random track.
        if (isOver)
        {
            // Random.Range with int bounds excludes the maximum, so index runs 0 to Length-1; a
            // 3-clip list gives 0, 1 or 2.
            int index = Random.Range(0, audioList.Length);
            GetComponent<AudioSource>().clip = audioList[index];
            GetComponent<AudioSource>().Play();
            isOver = false;
        }
    }
}
