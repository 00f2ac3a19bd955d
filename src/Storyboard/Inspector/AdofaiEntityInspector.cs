/*
 * Shows a dark, rounded, scrollable panel that lists entities, with a timeline for each of their
 * animated properties. Setting Data with a map duration and a set of drawables replaces every row.
 * Each entity becomes a DrawableEntity, whose left column holds its name and whose right column
 * stacks one DrawableTransformList per property. Each list draws a baseline and marks its
 * transforms by start time and length as fractions of the map duration. All rows share the same
 * duration, so their timelines line up. Rows turn gray while their entity is not present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Colour;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Shapes;
using osu.Framework.Graphics.Sprites;
using osu.Game.Graphics;
using osu.Game.Graphics.Containers;
using osu.Game.Graphics.Sprites;
using osu.Game.Rulesets.Yoso.Extensions;
using osuTK;
using osuTK.Graphics;

namespace osu.Game.Rulesets.Yoso.Storyboard.Inspector
{
    public partial class AdofaiEntityInspector : CompositeDrawable
    {
        /// <summary>
        /// This receives one DrawableEntity per entity and is filled only through the Data setter.
        /// Its height grows with its rows inside the scroll container.
        /// </summary>
        private readonly FillFlowContainer flow;

        public (double, IEnumerable<Drawable>) Data
        {
            // Item1 is the map duration shared by every row's timeline, and Item2 holds the
            // entities. Each set discards and rebuilds all rows. Every entity must implement
            // IAdofaiEntity, because DrawableEntity casts it without a check and the cast throws
            // otherwise.
            set => flow.Children = value.Item2.Select(e => new DrawableEntity(e, value.Item1)).ToArray();
        }

        public AdofaiEntityInspector()
        {
            RelativeSizeAxes = Axes.Both;
            // Masking lets CornerRadius and the border clip the backdrop and the scrolled rows to
            // the rounded shape.
            Masking = true;
            CornerRadius = 5;
            BorderThickness = 2f;
            BorderColour = Color4.Black;

            InternalChildren = new Drawable[]
            {
                new Box
                {
                    // This is a half-transparent black backdrop behind the padded scroll area.
                    RelativeSizeAxes = Axes.Both,
                    Colour = Color4.Black,
                    Alpha = 0.5f
                },
                new Container
                {
                    RelativeSizeAxes = Axes.Both,
                    Padding = new MarginPadding(10),
                    Child = new OsuScrollContainer
                    {
                        RelativeSizeAxes = Axes.Both,
                        Child = flow = new FillFlowContainer
                        {
                            RelativeSizeAxes = Axes.X,
                            AutoSizeAxes = Axes.Y,
                            Direction = FillDirection.Vertical,
                        }
                    }
                }
            };
        }

        private partial class DrawableEntity : GridContainer
        {
            /// <summary>
            /// The entity is kept so that Update can poll its presence every frame.
            /// </summary>
            private readonly Drawable entity;

            public DrawableEntity(Drawable entity, double duration)
            {
                this.entity = entity;

                RelativeSizeAxes = Axes.X;
                AutoSizeAxes = Axes.Y;

                RowDimensions = new[]
                {
                    new Dimension(GridSizeMode.AutoSize)
                };

                // A fixed 100-unit column holds the name, and the remaining width holds the
                // timelines.
                ColumnDimensions = new[]
                {
                    new Dimension(GridSizeMode.Absolute, 100),
                    new Dimension()
                };

                Content = new[]
                {
                    new Drawable[]
                    {
                        new Container
                        {
                            RelativeSizeAxes = Axes.X,
                            AutoSizeAxes = Axes.Y,
                            Padding = new MarginPadding
                            {
                                Right = 10
                            },
                            Child = new TextFlowContainer(t => t.Font = OsuFont.GetFont(size: 16, weight: FontWeight.Medium))
                            {
                                RelativeSizeAxes = Axes.X,
                                AutoSizeAxes = Axes.Y,
                                Text = entity.Name
                            }
                        },
                        new FillFlowContainer
                        {
                            RelativeSizeAxes = Axes.X,
                            AutoSizeAxes = Axes.Y,
                            Direction = FillDirection.Vertical,
                            Children = new Drawable[]
                            {
                                new DrawableTransformList<float>(((IAdofaiEntity)entity).XOffsets, duration, nameof(IAdofaiEntity.XOffsets)),
                                new DrawableTransformList<float>(((IAdofaiEntity)entity).YOffsets, duration, nameof(IAdofaiEntity.YOffsets)),
                                new DrawableTransformList<float>(((IAdofaiEntity)entity).XPivotOffsets, duration, nameof(IAdofaiEntity.XPivotOffsets)),
                                new DrawableTransformList<float>(((IAdofaiEntity)entity).YPivotOffsets, duration, nameof(IAdofaiEntity.YPivotOffsets)),
                                new DrawableTransformList<float>(((IAdofaiEntity)entity).Rotations, duration, nameof(IAdofaiEntity.Rotations)),
                                new DrawableTransformList<Vector2>(((IAdofaiEntity)entity).Scales, duration, nameof(IAdofaiEntity.Scales)),
                                new DrawableTransformList<Vector2>(((IAdofaiEntity)entity).Parallaxes, duration, nameof(IAdofaiEntity.Parallaxes)),
                                new DrawableTransformList<float>(((IAdofaiEntity)entity).XParallaxOffsets, duration, nameof(IAdofaiEntity.XParallaxOffsets)),
                                new DrawableTransformList<float>(((IAdofaiEntity)entity).YParallaxOffsets, duration, nameof(IAdofaiEntity.YParallaxOffsets)),
                                new DrawableTransformList<int>(((IAdofaiEntity)entity).LegacyDepths, duration, nameof(IAdofaiEntity.LegacyDepths)),
                                new DrawableTransformList<float>(((IAdofaiEntity)entity).Alphas, duration, nameof(IAdofaiEntity.Alphas)),
                                new DrawableTransformList<Color4>(((IAdofaiEntity)entity).Colours, duration, nameof(IAdofaiEntity.Colours)),
                            }
                        }
                    }
                };
            }

            protected override void Update()
            {
                base.Update();
                // Colour multiplies into all children. Gray dims the whole row while the entity is
                // not present, and white restores it when it is.
                Colour = entity.IsPresent ? Color4.White : Color4.Gray;
            }

            private partial class DrawableTransformList<T> : CompositeDrawable where T : struct
            {
                /// <summary>
                /// mapDuration turns times into fractions of the row width. A transform starting at
                /// 250 in a 1000-long map sits at X = 0.25.
                /// </summary>
                public DrawableTransformList(AdofaiTransformList<T> list, double mapDuration, string name)
                {
                    RelativeSizeAxes = Axes.X;

                    // A list with a single entry has nothing to change between. It is hidden and
                    // left with no height set, so it takes no visible room in the column.
                    if (list.Count == 1)
                    {
                        Alpha = 0;
                        return;
                    }

                    // A fixed height gives room for the name text above the baseline and the
                    // markers resting on it.
                    Height = 25;
                    AddInternal(new Box
                    {
                        RelativeSizeAxes = Axes.X,
                        Height = 1,
                        EdgeSmoothness = Vector2.One,
                        Colour = Color4.Black,
                        Anchor = Anchor.BottomCentre,
                        Origin = Anchor.BottomCentre,
                        Alpha = 0.5f
                    });

                    // The loop starts at 1, so the first entry never gets a marker.
                    for (int i = 1; i < list.Count; i++)
                    {
                        var t = list.Values[i];
                        // Instant changes get a fixed 3-unit-wide tick instead of a bar, since a
                        // relative width of zero would not show.
                        if (t.Duration == 0)
                        {
                            AddInternal(new Box
                            {
                                RelativePositionAxes = Axes.X,
                                Anchor = Anchor.BottomLeft,
                                Origin = Anchor.BottomLeft,
                                X = (float)(t.StartTime / mapDuration),
                                Height = 5,
                                Colour = Color4.White,
                                Width = 3,
                            });
                        }
                        else
                        {
                            // The bar's width is the transform's length, cut off at the next
                            // entry's start, or at the map end for the last entry, and never below
                            // 0.01. With mapDuration 1000, StartTime 200, Duration 500 and the
                            // next entry at 400, min(0.5, 0.2) gives 0.2. A last entry at 900 with
                            // Duration 500 gives min(0.5, 0.1) = 0.1.
                            AddInternal(new Circle
                            {
                                RelativeSizeAxes = Axes.X,
                                Height = 5,
                                Colour = Color4.White,
                                RelativePositionAxes = Axes.X,
                                Anchor = Anchor.BottomLeft,
                                Origin = Anchor.BottomLeft,
                                X = (float)(t.StartTime / mapDuration),
                                Width = (float)Math.Max(Math.Min(t.Duration / mapDuration, ((i == list.Count - 1 ? mapDuration : list.Values[i + 1].StartTime) - t.StartTime) / mapDuration), 0.01f) //i dont know why but X+Width being >1 changes the entirety of the width.
                            });
                        }
                    }

                    // The property name is added last, so it is drawn over the baseline and
                    // markers at the top left.
                    AddInternal(new OsuSpriteText
                    {
                        Text = name,
                    });
                }
            }
        }
    }
}
