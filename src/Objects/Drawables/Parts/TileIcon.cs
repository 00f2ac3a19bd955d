/*
 * Shows the icon on a tile. UpdateState picks one icon from the tile's flags: finish first, then a
 * speed change, then reverse (swirl), then hold start, then hold end. UpdateProperties then sizes
 * and rotates the sprite for that icon. The choice is held in a bindable, and whenever it changes
 * or the skin source changes, the texture is looked up by icon name in the skin first and then in
 * the texture store.
 */
using osu.Framework.Allocation;
using osu.Framework.Bindables;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Textures;
using osu.Game.Rulesets.Yoso.Graphics;
using osu.Game.Skinning;
using osuTK;

namespace osu.Game.Rulesets.Yoso.Objects.Drawables.Parts;

public partial class TileIcon : FastSprite
{
    public readonly Bindable<(TileIconTexture Texture, bool IsOutline)> IconTexture = new((TileIconTexture.None, false));

    [Resolved]
    private TextureStore textures { get; set; } = null!;

    private ISkinSource currentSkin { get; set; } = null!;

    /// <summary>
    /// These are stored by UpdateState and read by UpdateProperties.
    /// </summary>
    private bool clockwise;
    private float angleIn;
    private float swirlRotation;

    public TileIcon()
    {
        Anchor = Origin = Anchor.Centre;
    }

    [BackgroundDependencyLoader]
    private void load(ISkinSource skin)
    {
        currentSkin = skin;
        // This subscription is removed in Dispose.
        currentSkin.SourceChanged += updateTexture;
    }

    protected override void LoadComplete()
    {
        base.LoadComplete();
        // Passing true runs the lookup at once for the current value as well as for later changes.
        IconTexture.BindValueChanged(_ => updateTexture(), true);
    }

    private void updateTexture()
    {
        var icon = IconTexture.Value;
        if (icon.Texture == TileIconTexture.None)
        {
            Texture = null;
            return;
        }

        string name = icon.Texture.ToString();

        // End has no outline variant. For example, (Hold, true) looks up "HoldOutline", while
        // (End, true) looks up "End".
        if (icon.IsOutline && icon.Texture != TileIconTexture.End)
            name += "Outline";

        // A texture from the current skin takes precedence, and the texture store is used only
        // when the skin returns null.
        Texture = currentSkin.GetTexture(name) ?? textures.Get(name);
    }

    public void UpdateState(bool finish, bool reverse, bool outline, bool clockwise, float angleOffset, float angleIn, float swirlRotation, SpeedState speedState,
        bool hold, bool holdEnd)
    {
        this.clockwise = clockwise;
        this.angleIn = angleIn;
        this.swirlRotation = swirlRotation;

        // The switch arms are checked in order, so finish overrides everything else. A speed
        // change only applies when finish is false.
        switch (finish,
                reverse,
                speedState is not SpeedState.None,
                hold,
                holdEnd)
        {
            case (true, _, _, _, _):
                IconTexture.Value = (TileIconTexture.End, outline);
                break;

            case (false, _, true, _, _):
                IconTexture.Value = speedState == SpeedState.Slow
                    ? (TileIconTexture.Slow, outline)
                    : (TileIconTexture.Fast, outline);
                break;

            case (false, true, false, _, _):
                // An angle offset below 180 selects the red swirl; 180 and above selects the blue
                // swirl.
                IconTexture.Value = angleOffset < 180
                    ? (TileIconTexture.RedSwirl, outline)
                    : (TileIconTexture.BlueSwirl, outline);
                break;

            case (false, false, false, true, _):
                IconTexture.Value = (TileIconTexture.Hold, outline);
                break;

            case (false, false, false, false, true):
                IconTexture.Value = (TileIconTexture.HoldEnd, outline);
                break;

            default:
                IconTexture.Value = (TileIconTexture.None, outline);
                break;
        }

        // Properties are applied even when the icon is unchanged, so new angles still take effect.
        UpdateProperties();
    }

    public void UpdateProperties()
    {
        switch (IconTexture.Value.Texture)
        {
            case TileIconTexture.End:
                Scale = Vector2.One;
                Size = new Vector2(40);
                break;

            case TileIconTexture.BlueSwirl:
            case TileIconTexture.RedSwirl:
                // Swirls add their own rotation to the entry angle. Clockwise swirls are mirrored
                // horizontally with a negative X scale.
                Rotation = angleIn + swirlRotation;
                Scale = new Vector2(clockwise ? -1 : 1, 1);

                Size = new Vector2(31.5f);
                break;

            case TileIconTexture.Slow:
            case TileIconTexture.Fast:
            case TileIconTexture.Hold:
            case TileIconTexture.HoldEnd:
                Rotation = angleIn;
                Scale = Vector2.One;
                Size = new Vector2(35);
                break;

            default:
                // No icon is hidden by setting its size to zero.
                Size = Vector2.Zero;
                break;
        }
    }

    protected override void Dispose(bool isDisposing)
    {
        base.Dispose(isDisposing);
        // The check is needed because Dispose can run before load has assigned the skin.
        if (currentSkin != null)
            currentSkin.SourceChanged -= updateTexture;
    }
}
