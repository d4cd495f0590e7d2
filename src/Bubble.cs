using UnityEngine;

/// <summary>
/// One bubble. typeSprites holds one sprite per BubbleManager.BubbleType; only the shown type's
/// is enabled. A bubble with a target follows it until hidden; one without rises and fades out
/// over lifeTime, then hides itself.
/// </summary>
public class Bubble : MonoBehaviour
{
	public exSprite[] typeSprites;
	public float lifeTime = 0.6f;
	public float riseSpeed = 2f;

	private Transform target;
	private exSprite sprite;
	private Color color;
	private float timeLeft;

	public void Show( Vector3 position, Color color, BubbleManager.BubbleType type, Transform target )
	{
		this.color = color;
		this.target = target;
		timeLeft = lifeTime;

		for ( int i = 0; i < typeSprites.Length; i++ )
			typeSprites[i].enabled = ( i == ( int )type );
		sprite = typeSprites[( int )type];
		sprite.color = color;

		transform.position = position;
		gameObject.SetActive( true );
	}

	public void Hide()
	{
		target = null;
		gameObject.SetActive( false );
	}

	void LateUpdate()
	{
		if ( target != null )
		{
			transform.position = target.position;
			return;
		}

		timeLeft -= Time.deltaTime;
		if ( timeLeft <= 0f )
		{
			Hide();
			return;
		}

		transform.Translate( new Vector3( 0f, riseSpeed * Time.deltaTime, 0f ) );
		Color c = color;
		c.a = color.a * timeLeft / lifeTime;
		sprite.color = c;
	}
}
