using UnityEngine;

[RequireComponent(typeof(Sprite))]
public class Lifebar : MonoBehaviour {

    public Sprite[] sprites;
    SpriteRenderer spriteRenderer;

    // Use this for initialization
    void Start () {
        spriteRenderer = GetComponent<SpriteRenderer>();
    }
    
    public void SetFrame(float ratio)
    {
        if (sprites.Length == 0) return;
        // With 5 sprites, ratio 0.6 gives index (int)(0.6*4) = 2. Only a ratio of 1 reaches the
        // last sprite.
        spriteRenderer.sprite = sprites[(int)(Mathf.Clamp01(ratio) * (sprites.Length - 1))];

    }
    // Update is called once per frame
    void Update () {
	
	}
}
