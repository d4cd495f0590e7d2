/*
 * Turns each child of this object into a Spike, ordered by the number in its name, and on every
 * game start initialises each one with its index, the last index, the side and the wrap distance.
 */
using UnityEngine;

public class SpikesInitialisator : MonoBehaviour
{
    public bool rightSide;
    Transform[] spikesTrans;
    Spike[] spikes;
    float spikeDelta;
    void Start()
    {
        spikesTrans = new Transform[transform.childCount];
        spikes = new Spike[transform.childCount];
        for (int i = 0; i < spikesTrans.Length; i++)
        {
            // The text after the first five characters must be an integer from 0 to childCount -
            // 1, each used once; other names throw or leave slots empty.
            int index = int.Parse(transform.GetChild(i).name.Substring(5));
            spikesTrans[index] = transform.GetChild(i);
            spikes[index] = transform.GetChild(i).gameObject.AddComponent<Spike>();
        }
        // Spacing between slots 0 and 1 times the count: 0.8 spacing with 10 spikes gives 8. Needs
        // at least two children.
        spikeDelta = (spikesTrans[1].position.y - spikesTrans[0].position.y) * spikesTrans.Length;
        GameScript.Instance.OnGameStarts += StartGame;
    }

    void StartGame()
    {
        for (int i = 0; i < spikes.Length; i++)
        {
            spikes[i].Init(spikeDelta, i, spikesTrans.Length - 1, rightSide);
        }
    }

    public void ChangeColor(Color c)
    {
        for (int i = 0; i < spikes.Length; i++)
        {
            spikes[i].SetColor(c);
        }
    }

    /// <summary>
    /// Forces off every spike whose y is strictly within range of posY.
    /// </summary>
    public void DisableSpikes(float posY, float range)
    {
        for (int i = 0; i < spikes.Length; i++)
        {
            if (Mathf.Abs(spikes[i].trans.position.y - posY) < range)
            {
                spikes[i].ForceState(false);
            }
        }
    }
}
