/*
 * Hosts storyboard decorations and, after lifetimes are updated each frame, positions each alive
 * child from its timed transform lists and the shared playfield state. Add accepts only entities
 * and wires each text or sprite's DepthChanged to reorder it among the children. updateChild picks
 * a placement mode from the entity descriptor: screen-locked, camera-relative, or world-relative
 * with an optional planet offset and parallax. The custom draw node then draws the children in
 * order, using the stencil buffer so that Mask sprites clip VisibleInsideMask and
 * VisibleOutsideMask sprites whose masking depth falls in the mask's range.
 */
using System;
using System.Linq;
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Rendering;
using osu.Framework.Graphics.Transforms;
using osu.Game.Rulesets.Yoso.Beatmaps.Legacy;
using osu.Game.Rulesets.Yoso.Extensions;
using osu.Game.Rulesets.Yoso.Graphics;
using osu.Game.Rulesets.Yoso.Graphics.PostProcessing;
using osuTK;

namespace osu.Game.Rulesets.Yoso.Storyboard
{
    public class AdofaiStoryboardHandler : LifetimeManagementContainer
    {
        /// <summary>
        /// Invoked every frame for children relative to a planet, so both must be set before such
        /// children become alive.
        /// </summary>
        public Func<Vector2> GetBluePlanetPosition;
        public Func<Vector2> GetRedPlanetPosition;

        public System.Collections.Generic.IEnumerable<Drawable> Decorations => InternalChildren.Where(c =>
            c is AdofaiText or AdofaiSprite);

        /// <summary>
        /// Resolved from dependencies, so an ancestor must cache an AdofaiPlayfieldState before
        /// this container loads.
        /// </summary>
        [Resolved]
        private AdofaiPlayfieldState playfieldState { get; set; }

        public AdofaiStoryboardHandler()
        {
            RelativeSizeAxes = Axes.Both;

            Anchor = Anchor.Centre;
            Origin = Anchor.Centre;
        }

        public void Add(Drawable d, bool manageTime = true)
        {
            // Required because updateChild casts every alive child to IAdofaiEntity and would fail
            // on any other drawable.
            if (d is not IAdofaiEntity)
            {
                throw new NotSupportedException($"Drawable {d} should implement {nameof(IAdofaiEntity)}.");
            }

            AddInternal(d, manageTime);

            switch (d)
            {
                case AdofaiText dt:
                    // Subscribed right after adding and before the child loads, so the immediate
                    // callback in the child's LoadComplete already applies its depth.
                    dt.DepthChanged += depth => ChangeInternalChildDepth(dt, depth);
                    break;

                case AdofaiSprite ds:
                    ds.DepthChanged += depth => ChangeInternalChildDepth(ds, depth);
                    break;
            }
        }

        /// <summary>
        /// Runs after lifetime processing, so only children alive at the current time are
        /// positioned.
        /// </summary>
        protected override void UpdateAfterChildrenLife()
        {
            base.UpdateAfterChildrenLife();

            double currentTime = Time.Current;

            foreach (var child in AliveInternalChildren) updateChild(child, currentTime);
        }

        private void updateChild(Drawable child, double currentTime)
        {
            var adofaiEntity = child as IAdofaiEntity;
            var entDesc = adofaiEntity.EntityDescriptor;

            var position = Vector2.Zero;
            var scale = Vector2.One;
            var pivotOffset = new Vector2(adofaiEntity.XPivotOffsets.ValueAt(currentTime),
                adofaiEntity.YPivotOffsets.ValueAt(currentTime));

            // Screen-locked entities stay at the centre: offsets, relativity and parallax are
            // ignored, and only the screen scale divided by 0.88 is applied.
            if (entDesc.LockPos)
            {
                scale = playfieldState.ScreenScale / 0.88f;
            }
            else
            {
                var offsets = new Vector2(adofaiEntity.XOffsets.ValueAt(currentTime),
                    adofaiEntity.YOffsets.ValueAt(currentTime));

                switch (entDesc.RelativeTo)
                {
                    case Relativity.Camera:
                        // Undoes the camera zoom and rotation around the centre; for example, at
                        // zoom 2 a layer position of (100, 0) lands at (50, 0) before rotation.
                        position = MathExtensions.RotateAround(Vector2.Zero,
                            (entDesc.PositionOnLayer + offsets) / playfieldState.Scale, -playfieldState.Rotation);
                        break;

                    // Uses the same formula as Camera.
                    case Relativity.CameraAspect:
                        position = MathExtensions.RotateAround(Vector2.Zero,
                            (entDesc.PositionOnLayer + offsets) / playfieldState.Scale, -playfieldState.Rotation);
                        break;

                    default:
                        // World-relative entities add the camera position, then an optional planet
                        // position, before parallax is applied.
                        var tempPos = entDesc.PositionOnLayer + offsets + playfieldState.CameraPosition;

                        switch (entDesc.RelativeTo)
                        {
                            case Relativity.RedPlanet:
                                tempPos += GetRedPlanetPosition();
                                break;

                            case Relativity.BluePlanet:
                                tempPos += GetBluePlanetPosition();
                                break;
                        }

                        var parallaxScale = adofaiEntity.Parallaxes.ValueAt(currentTime);
                        int decorationDepth = adofaiEntity.LegacyDepths.ValueAt(currentTime);

                        // A parallax component of negative infinity means the decoration's legacy
                        // depth is used as that component.
                        var depthX = parallaxScale.X == float.NegativeInfinity ? decorationDepth : parallaxScale.X;
                        var depthY = parallaxScale.Y == float.NegativeInfinity ? decorationDepth : parallaxScale.Y;

                        // The factor is (100 - depth) / 100: depth 100 gives 0, so only the
                        // parallax offsets remain; depth 50 gives 0.5; depth 0 gives 1; and depth
                        // -100 gives 2.
                        var tx = (depthX - 100) / -100;
                        var ty = (depthY - 100) / -100;

                        position = tempPos * new Vector2(tx, ty) +
                                   new Vector2(adofaiEntity.XParallaxOffsets.ValueAt(currentTime),
                                       adofaiEntity.YParallaxOffsets.ValueAt(currentTime));
                        break;
                }

                // Scale locking applies only to entities that are not position-locked, because
                // those already received their scale above.
                if (entDesc.LockScale)
                {
                    scale = playfieldState.ScreenScale * 2.7f;
                }
            }

            // rotation
            var rotation = adofaiEntity.Rotations.ValueAt(currentTime);

            // Cancels the camera rotation so the entity keeps its own rotation on screen.
            if (entDesc.LockRot)
            {
                rotation -= playfieldState.Rotation;
            }

            child.Position = position;
            // Pivots around the centre plus the pivot offset, so rotation and scale happen about
            // that point.
            child.OriginPosition = child.Size / 2 + pivotOffset;
            // The entity's own timed scale is multiplied by the lock-derived scale, which is one
            // when no lock applies.
            child.Scale = adofaiEntity.Scales.ValueAt(currentTime) * scale;
            child.Rotation = rotation;

            // colour
            child.Alpha = adofaiEntity.Alphas.ValueAt(currentTime);
            child.Colour = adofaiEntity.Colours.ValueAt(currentTime);
        }

        protected override DrawNode CreateDrawNode() => new SBDrawNode<AdofaiSpriteDrawNode>(this);
    }

    /// <summary>
    /// Draws the handler's children in order, stenciling sprite nodes of type T according to their
    /// masking type.
    /// </summary>
    public class SBDrawNode<T> : DrawNode, ICompositeDrawNode
        where T : TiledSpriteDrawNode
    {
        public System.Collections.Generic.List<DrawNode> Children { get; set; } = new();

        public SBDrawNode(IDrawable source)
            : base(source)
        {
        }

        /// <summary>
        /// Stencil reference value for the current masked draw, reset on each Draw and incremented
        /// after each masked draw.
        /// </summary>
        private int maskIndex;

        public override void Draw(IRenderer renderer)
        {
            maskIndex = 1;

            base.Draw(renderer);

            // Depth testing is turned off for all children, so draw order alone decides overlap.
            renderer.PushDepthInfo(new DepthInfo(false));

            for (int i = 0; i < Children.Count; i++)
            {
                var drawNode = Children[i];

                // Non-sprite nodes, including text, are drawn with no masking.
                if (drawNode is not T child)
                {
                    drawNode.Draw(renderer);
                    continue;
                }

                switch (child.MaskingType)
                {
                    // Mask nodes are drawn only into the stencil buffer, inside handleMask.
                    case AdofaiMaskingType.Mask:
                        // These shouldn't be drawn manually.
                        break;

                    case AdofaiMaskingType.VisibleInsideMask:
                        handleMask(renderer, child, true);
                        break;

                    case AdofaiMaskingType.VisibleOutsideMask:
                        handleMask(renderer, child, false);
                        break;

                    default:
                        child.Draw(renderer);
                        break;
                }
            }

            renderer.PopDepthInfo();
        }

        private void handleMask(IRenderer renderer, T drawNode, bool inside)
        {
            var maskingNodes = getApplicableMasksFor(drawNode.MaskingDepth).ToArray();

            // With no applicable mask, an inside-only sprite is hidden and an outside-only sprite
            // is drawn normally.
            if (!maskingNodes.Any())
            {
                if (!inside)
                {
                    drawNode.Draw(renderer);
                }

                return;
            }

            // Every pixel covered by the masks gets maskIndex written into the stencil buffer.
            renderer.PushStencilInfo(new StencilInfo(
                true,
                BufferTestFunction.Always,
                maskIndex,
                0xFF,
                StencilOperation.Keep,
                StencilOperation.Keep,
                StencilOperation.Replace));

            foreach (var maskingNode in maskingNodes)
            {
                maskingNode.Draw(renderer);
            }

            renderer.PopStencilInfo();

            // Each pass writes a fresh, larger maskIndex, so stencil values from earlier passes
            // are smaller; the inside test passes only where this pass's masks wrote, and the
            // outside test passes elsewhere, without clearing the buffer.
            renderer.PushStencilInfo(new StencilInfo(
                true,
                inside ? BufferTestFunction.LessThanOrEqual : BufferTestFunction.GreaterThan,
                maskIndex,
                0xFF,
                StencilOperation.Keep,
                StencilOperation.Keep,
                StencilOperation.Keep));

            drawNode.Draw(renderer);
            renderer.PopStencilInfo();

            maskIndex++;
        }

        /// <summary>
        /// Masks that do not use a masking depth apply to every sprite; the others apply only
        /// within their inclusive range, so a mask covering 2..5 skips a sprite at depth 6.
        /// </summary>
        private System.Collections.Generic.IEnumerable<T> getApplicableMasksFor(float depth)
        {
            for (int i = 0; i < Children.Count; i++)
            {
                if (Children[i] is not T maskingNode)
                    continue;

                if (maskingNode.MaskingType != AdofaiMaskingType.Mask)
                    continue;

                if (!maskingNode.UseMaskingDepth)
                {
                    yield return maskingNode;
                    continue;
                }

                if (depth < maskingNode.MinMaskingDepth || depth > maskingNode.MaxMaskingDepth)
                    continue;

                yield return maskingNode;
            }
        }

        /// <summary>
        /// Tells the framework to fill Children with the child draw nodes that Draw iterates.
        /// </summary>
        public bool AddChildDrawNodes => true;
    }
}
