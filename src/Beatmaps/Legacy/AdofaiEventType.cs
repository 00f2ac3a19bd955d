namespace osu.Game.Rulesets.Yoso.Beatmaps.Legacy
{
    /// <summary>
    /// Members take implicit values from 0 in declaration order. Inserting or reordering a member
    /// renumbers every member after it, including Flash, which shares its name with FlashPlane's
    /// summary reference.
    /// </summary>
    public enum AdofaiEventType
    {
        SetSpeed,
        Twirl,
        Checkpoint,
        SetHitsound,
        ChangeTrack,
        ColorTrack,
        AnimateTrack,
        RepeatEvents,
        SetPlanetRotation,
        /// <summary>
        /// MoveTrack is documented as an extension of this event, so changes to one may affect
        /// handling of the other.
        /// </summary>
        PositionTrack,

        /// <summary>
        /// Set of Events that only run <b>if</b> a condition is met.
        /// </summary>
        SetConditionalEvents,

        /// <summary>Useless event used for readability in the editor.</summary>
        Bookmark,

        /// <summary>
        /// Adds an image or <b>text</b> to the level, which can be transformed via <see cref="MoveDecorations"/>
        /// </summary>
        AddDecoration,

        /// <summary>
        /// Hides tiles and planets.
        /// </summary>
        Hide,
        Hold,
        SetHoldSound,
        Pause,

        /// <summary>Useless event used for readability in the editor.</summary>
        EditorComment,

        /// <summary>Smoothly moves and rotates the camera.</summary>
        MoveCamera,

        /// <summary>
        /// Modify background and add additional images.
        /// </summary>
        CustomBackground,

        /// <summary>
        /// Adds a shader to the whole scene.
        /// </summary>
        SetFilter,

        /// <summary>
        /// Recolour part of the platform.
        /// </summary>
        RecolorTrack,

        /// <summary>
        /// Modify properties of a part of platform. Extension of <see cref="PositionTrack"/>.
        /// </summary>
        MoveTrack,

        /// <summary>
        /// Adds bloom effect
        /// </summary>
        Bloom,

        /// <summary>
        /// Shakes the camera.
        /// </summary>
        ShakeScreen,

        /// <summary>
        /// Flashes specified <see cref="FlashPlane"/>.
        /// </summary>
        Flash,

        /// <summary>
        /// Adds recurring reflections.
        /// </summary>
        HallOfMirrors,

        /// <summary>
        /// Move all decorations on a floor.
        /// </summary>
        MoveDecorations,

        /// <summary>
        /// Adds an empty decoration that can then be transformed into a custom text with <see cref="SetText"/>
        /// </summary>
        AddText,

        /// <summary>
        /// Scroll a decoration between two points infinitely.
        /// </summary>
        ScreenScroll,

        /// <summary>
        /// Change the text of a <see cref="AddText"/> generated decoration.
        /// </summary>
        SetText,

        /// <summary>
        /// Tile a decoration on the whole screen.
        /// </summary>
        ScreenTile,

        /// <summary>
        /// Plays an audio file you specify in your chart's folder.
        /// </summary>
        PlaySound,

        /// <summary>
        /// Scale the radius of the tile.
        /// </summary>
        ScaleRadius,

        /// <summary>
        /// Automatically tap tiles.
        /// </summary>
        AutoPlayTiles,

        /// <summary>
        /// Scale the tile's size by adding padding between each tile.
        /// </summary>
        ScaleMargin,

        /// <summary>
        /// Scale the planets.
        /// </summary>
        ScalePlanets,
    }
}
