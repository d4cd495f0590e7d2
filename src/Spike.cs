using UnityEngine;

/// <summary>
/// One wall slot per floor. Spike i of a column serves floors i, i + count, i + 2*count ...: it moves
/// up by the column's height once it is more than half a column below the bird, and shows itself as
/// GameScript.gameData says for its wall on that floor. A floor's y is the y of the spike serving it.
/// The first spike of the left column also counts the floors the bird passes.
/// </summary>
public class Spike : MonoBehaviour
{
    // Half the height within which the bird, at the wall, touches the spike. It stays under the 12
    // units that Save Me clears around the bird.
    const float touchHalfHeight = 8f;

    [HideInInspector]
    public Transform trans;
    float startY;
    float spikeDelta;
    float floorHeight;
    int index;
    int lastIndex;
    bool rightSide;
    int floor;
    bool shown;
    exSprite sprite;
    Renderer rend;

    void Awake()
    {
        trans = transform;
        startY = trans.position.y;
        sprite = GetComponent<exSprite>();
        rend = GetComponent<Renderer>();
    }

    /// <summary>
    /// Puts the spike back at floor index for a new round.
    /// </summary>
    public void Init(float spikeDelta, int index, int lastIndex, bool rightSide)
    {
        this.spikeDelta = spikeDelta;
        this.index = index;
        this.lastIndex = lastIndex;
        this.rightSide = rightSide;
        floorHeight = spikeDelta / (lastIndex + 1);
        Vector3 pos = trans.position;
        pos.y = startY;
        trans.position = pos;
        floor = index;
        ReadFloor();
    }

    void ReadFloor()
    {
        if (rightSide)
        {
            ForceState(GameScript.Instance.gameData[floor].rightSpike);
        }
        else
        {
            ForceState(GameScript.Instance.gameData[floor].leftSpike);
        }
    }

    public void ForceState(bool state)
    {
        shown = state;
        if (sprite != null)
        {
            sprite.enabled = state;
        }
        if (rend != null)
        {
            rend.enabled = state;
        }
    }

    public void SetColor(Color c)
    {
        if (sprite != null)
        {
            sprite.color = c;
        }
        else
        {
            rend.material.color = c;
        }
    }

    void Update()
    {
        // Before the first round there is no floor data.
        if (floorHeight == 0f)
            return;

        Vector3 birdPos = GameScript.Instance.birdAnim.trans.position;
        if (trans.position.y < birdPos.y - spikeDelta * 0.5f)
        {
            Vector3 pos = trans.position;
            pos.y += spikeDelta;
            trans.position = pos;
            floor += lastIndex + 1;
            ReadFloor();
        }

        if (GameScript.Instance.currentState != GameScript.State.game)
            return;

        if (!rightSide && index == 0)
        {
            CountFloors(birdPos.y);
        }

        if (shown && Mathf.Abs(birdPos.y - trans.position.y) < touchHalfHeight)
        {
            BirdAnim bird = GameScript.Instance.birdAnim;
            if ((rightSide && birdPos.x >= bird.maxBounds) || (!rightSide && birdPos.x <= bird.minBounds))
            {
                GameScript.Instance.GameOverPopup(index);
            }
        }
    }

    /// <summary>
    /// The bird is on floor f once its y is at or above that floor's y. reachedFloor only rises, and
    /// each new floor runs its effects once.
    /// </summary>
    void CountFloors(float birdY)
    {
        GameScript game = GameScript.Instance;
        game.currentFloor = floor + Mathf.FloorToInt((birdY - trans.position.y) / floorHeight);
        while (game.reachedFloor < game.currentFloor)
        {
            game.reachedFloor++;
            game.ChangeGameColor(game.reachedFloor);
            AchievementsManager.Instance.CheckReachFloorAchievement(game.reachedFloor);
            AchievementsManager.Instance.CheckSpeedAchievement(game.reachedFloor);
            SoundManager.Instance.Play(SoundManager.Sound.floor);
        }
    }
}
