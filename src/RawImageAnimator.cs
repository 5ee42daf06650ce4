/*
 * Animates a sprite sheet on the required RawImage by sliding its uvRect over a grid of cells.
 * SetTexture, or OnEnable for a texture already set, splits the texture into width columns and
 * height rows of SizeX by SizeY pixels and sizes the uvRect to one cell. Update counts currentTime
 * down. At each step it shows Frame through UpdateUVRect and then advances it. When looping, Frame
 * wraps and Cycles counts each wrap; otherwise it holds on the last frame.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
[RequireComponent(typeof(RawImage))]
public class RawImageAnimator : MonoBehaviour
{
    [SerializeField]
    private int sizeX;

    [SerializeField]
    private int sizeY;

    [SerializeField]
    private bool unscaledTime;

    [SerializeField]
    private float framesPerSecond = 16f;

    [SerializeField]
    private int size = 128;

    [SerializeField]
    private bool play = true;

    [SerializeField]
    private bool loop = true;

    /// <summary>
    /// Column and row counts of the sheet. Each is kept at least 1, so the modulo and division by
    /// width never see zero.
    /// </summary>
    private int width;
    private int height;
    private float currentTime;

    private RawImage image;

    private int SizeX
    {
        get { return sizeX == 0 ? size : sizeX; }
    }

    private int SizeY
    {
        get { return sizeY == 0 ? size : sizeY; }
    }

    private RawImage Image
    {
        get
        {
            if (image == null)
                image = GetComponent<RawImage>();
            return image;
        }
    }

    public int Frame { get; private set; }
    public int Cycles { get; private set; }

    public bool Loop
    {
        get { return loop; }
        set { loop = value; }
    }

    public bool Play
    {
        get { return play; }
        set
        {
            play = value;
            if (!value)
            {
                Frame = 0;
                Cycles = 0;
            }
        }
    }

    public float NormalizedTime
    {
        get
        {
            int totalFrames = width * height;
            // Counts the current frame as finished, so with 8 frames, Frame 3 gives 0.5 and the
            // last frame gives 1.
            return totalFrames == 0 ? 0f : (float)(Frame + 1) / (width * height);
        }
        set
        {
            value = Mathf.Clamp01(value);
            // Example with 8 frames and value 0.5: (int)(7 * 0.5) = 3, and the getter then reads
            // back 0.5.
            Frame = (int)((width * height - 1) * value);
        }
    }

    public Texture Texture
    {
        get { return Image.texture; }
    }

    public void SetTexture(Texture texture, float framesPerSecond = 16f, bool resetFrame = true)
    {
        if (Texture == texture)
            return;

        SetTextureInternal(texture, framesPerSecond, resetFrame);
    }

    private void SetTextureInternal(Texture texture, float framesPerSecond = 16f, bool resetFrame = true)
    {
        Image.texture = texture;
        Rect uvRect = Image.uvRect;

        // Integer division: a 512 by 256 texture with size 128 gives 4 columns and 2 rows, and a
        // uvRect of 0.25 by 0.5.
        width = texture.width / SizeX;
        if (width < 1) width = 1;

        height = texture.height / SizeY;
        if (height < 1) height = 1;

        uvRect.size = new Vector2(1f / width, 1f / height);
        Image.uvRect = uvRect;

        this.framesPerSecond = framesPerSecond;

        // restart playing
        if (resetFrame)
        {
            Frame = 0;
            currentTime = 0f;
            Cycles = 0;
            UpdateUVRect();
        }
    }

    private void OnEnable()
    {
        if (Image.texture != null)
        {
            SetTextureInternal(image.texture, framesPerSecond, false);
        }

        if (width < 1)
            width = 1;
        if (height < 1)
            height = 1;
    }

    private void Update()
    {
        // Loops so that a long frame time catches up several steps. UpdateUVRect runs before the
        // advance, so while playing, Frame is one ahead of the cell shown.
        while (currentTime <= 0f)
        {
            UpdateUVRect();
            if (Play)
            {
                if (Loop)
                {
                    Frame = (Frame + 1)%(width*height);
                    if (Frame == 0)
                        Cycles++;
                }
                else if (Frame + 1 < width*height)
                    Frame++;
            }
            currentTime += 1f/framesPerSecond;
        }

        float dt = !unscaledTime ? Time.deltaTime : Time.unscaledDeltaTime;
        currentTime -= dt;
    }

    private void UpdateUVRect()
    {
        int x = Frame%width;
        int y = Frame/width;
        Rect uvRect = Image.uvRect;
        Vector2 sz = uvRect.size;
        // UV origin is bottom-left, so row 0 sits at the top. In the 4 by 2 sheet, frame 5 is
        // column 1, row 1, placed at (0.25, 0).
        uvRect.position = new Vector2(sz.x*x, 1f - uvRect.size.y - y*uvRect.size.y);
        Image.uvRect = uvRect;
    }
}
