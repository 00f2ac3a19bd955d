/*
 * Draws a hold path as a row of small textured squares, one for each HoldVertex, and dims the
 * squares whose progress lies behind the current progress. The base class supplies the vertices
 * and the progress, and it asks for the origin position. The inner sprite takes the vertices'
 * bounding box, sizes itself to it and shifts every square by the box's top-left corner, so the
 * path lies inside the sprite. A counter that increases with each new vertex set lets the draw
 * node copy the vertices again only after they change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Primitives;
using osu.Framework.Graphics.Rendering;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Graphics.Textures;
using osuTK;
using osuTK.Graphics;

namespace osu.Game.Rulesets.Yoso.Objects.Drawables.Parts;

public partial class SpriteDrawableHoldPath : DrawableHoldPath
{
    private readonly HoldPathSprite sprite;

    public override int PartsPerSection => 200;

    public SpriteDrawableHoldPath(Tile start, Tile end)
        : base(start, end)
    {
        InternalChild = sprite = new HoldPathSprite();
    }

    protected override void ApplyVertices(IEnumerable<HoldVertex> vertices)
    {
        sprite.Vertices = vertices;
    }

    protected override Vector2 GetOriginPosition()
    {
        return sprite.PositionInBoundingBox();
    }

    protected override void UpdateProgress(double progress)
    {
        sprite.Progress = progress;
    }

    private partial class HoldPathSprite : Sprite
    {
        private Vector2 topLeft;
        private IEnumerable<HoldVertex> vertices;
        private double progress;
        private int verticesID = -1;

        public IEnumerable<HoldVertex> Vertices
        {
            get => vertices;
            set
            {
                // The comparison is by reference. Assigning the same sequence object again does
                // nothing, even if its contents have changed.
                if (vertices == value) return;
                vertices = value;
                
                // The box is built from vertex centres only, so squares on the edge reach half
                // their size past it.
                float minX = float.PositiveInfinity;
                float maxX = float.NegativeInfinity;
                float minY = float.PositiveInfinity;
                float maxY = float.NegativeInfinity;

                foreach (HoldVertex vert in value)
                {
                    minX = Math.Min(vert.Position.X, minX);
                    minY = Math.Min(vert.Position.Y, minY);
                    maxX = Math.Max(vert.Position.X, maxX);
                    maxY = Math.Max(vert.Position.Y, maxY);
                }

                // Example: positions spanning x from -10 to 30 and y from 5 to 25 give Size (40,
                // 20) and topLeft (-10, 5).
                Size = new Vector2(maxX - minX, maxY - minY);

                topLeft = new Vector2(minX, minY);

                // A version number that the draw node compares with its own copy to decide whether
                // to copy the vertices again.
                verticesID++;
                Invalidate(Invalidation.DrawNode);
            }
        }

        public double Progress
        {
            get => progress;
            set
            {
                if (progress == value) return;
                progress = value;
                Invalidate(Invalidation.DrawNode);
            }
        }

        [BackgroundDependencyLoader]
        private void load(TextureStore textures)
        {
            Texture = textures.Get("circle");
        }

        /// <summary>
        /// Negating the top-left corner gives where vertex coordinate (0, 0) falls inside the
        /// sprite. For example, topLeft (-10, 5) gives (10, -5).
        /// </summary>
        public Vector2 PositionInBoundingBox() => -topLeft;

        protected override DrawNode CreateDrawNode() => new HoldPathDrawNode(this);

        private class HoldPathDrawNode : SpriteDrawNode
        {
            private Vector2 topLeft;
            private double progress;
            private int verticesID = -1;

            private readonly List<HoldVertex> vertices = new List<HoldVertex>();

            public new HoldPathSprite Source => (HoldPathSprite)base.Source;

            public HoldPathDrawNode(HoldPathSprite source)
                : base(source)
            {
            }

            public override void ApplyState()
            {
                base.ApplyState();
                topLeft = Source.topLeft;

                progress = Source.progress;

                // The vertices are copied only when the version differs. ToList enumerates the
                // sequence here, so the draw loop iterates its own list.
                if (verticesID != Source.verticesID)
                {
                    vertices.Clear();
                    vertices.AddRange(Source.Vertices.ToList());
                    verticesID = Source.verticesID;
                }
            }

            protected override void Blit(IRenderer renderer)
            {
                // The dimmed colour keeps only the red channel and alpha of the averaged draw
                // colour, and sets green and blue to zero.
                Vector4 baseColour = DrawColourInfo.Colour.AverageColour.ToVector();
                var dimmed = new Color4(baseColour.X, 0f, 0f, baseColour.W);

                foreach (var vertex in vertices)
                {
                    // Each square is 3 units wide and centred on its vertex. It is moved into
                    // sprite space by subtracting topLeft, then transformed to screen space by
                    // DrawInfo.Matrix.
                    var rect = getPartRectangle(vertex.Position, 3);
                    renderer.DrawQuad(
                        Texture,
                        getQuad(rect),
                        vertex.Progress < progress
                            ? dimmed
                            : DrawColourInfo.Colour,
                        textureCoords: TextureCoords
                    );
                }
            }

            private Quad getQuad(RectangleF rect)
            {
                return new Quad(
                    Vector2Extensions.Transform(rect.TopLeft, DrawInfo.Matrix),
                    Vector2Extensions.Transform(rect.TopRight, DrawInfo.Matrix),
                    Vector2Extensions.Transform(rect.BottomLeft, DrawInfo.Matrix),
                    Vector2Extensions.Transform(rect.BottomRight, DrawInfo.Matrix)
                );
            }

            private RectangleF getPartRectangle(Vector2 pos, float size)
            {
                return new RectangleF(
                    pos.X - size / 2 - topLeft.X,
                    pos.Y - size / 2 - topLeft.Y,
                    size,
                    size
                );
            }
        }
    }
}
