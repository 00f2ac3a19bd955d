// Stand-in for the osu! framework: a table of drawables whose rows and columns are sized by dimensions.
using System;
using System.Collections.Generic;
using osuTK;

namespace osu.Framework.Graphics.Containers
{
    public enum GridSizeMode
    {
        /// <summary>Shares the space the other rows or columns leave.</summary>
        Distributed,

        /// <summary>A fraction of the grid's size.</summary>
        Relative,

        /// <summary>A fixed size.</summary>
        Absolute,

        /// <summary>The size of the largest content in the row or column.</summary>
        AutoSize,
    }

    public class Dimension
    {
        public readonly GridSizeMode Mode;
        public readonly float Size;
        public readonly float MinSize;
        public readonly float MaxSize;

        /// <summary>
        /// No check is made that minSize is at least zero and at most maxSize, unlike the osu!
        /// framework, which throws from this constructor; in this stub a minSize above maxSize only
        /// fails later, when Math.Clamp throws during layout.
        /// </summary>
        public Dimension(GridSizeMode mode = GridSizeMode.Distributed, float size = 0, float minSize = 0, float maxSize = float.MaxValue)
        {
            Mode = mode;
            Size = size;
            MinSize = minSize;
            MaxSize = maxSize;
        }
    }

    /// <summary>Each content drawable sits in a cell container that is sized and placed every frame before the children update.</summary>
    public partial class GridContainer : CompositeDrawable
    {
        private Drawable[][] content = Array.Empty<Drawable[]>();
        private Dimension[] rowDimensions = Array.Empty<Dimension>();
        private Dimension[] columnDimensions = Array.Empty<Dimension>();
        private Container[,] cells = new Container[0, 0];

        public Drawable[][] Content
        {
            get => content;
            set
            {
                content = value ?? Array.Empty<Drawable[]>();
                createCells();
            }
        }

        public Dimension[] RowDimensions
        {
            get => rowDimensions;
            set
            {
                rowDimensions = value ?? Array.Empty<Dimension>();
                layoutCells();
            }
        }

        public Dimension[] ColumnDimensions
        {
            get => columnDimensions;
            set
            {
                columnDimensions = value ?? Array.Empty<Dimension>();
                layoutCells();
            }
        }

        private int rows => content.Length;
        private int columns => content.Length == 0 ? 0 : Math.Max(0, MaxLength(content));

        private static int MaxLength(Drawable[][] rows)
        {
            int max = 0;
            foreach (var r in rows) max = Math.Max(max, r?.Length ?? 0);
            return max;
        }

        private void createCells()
        {
            ClearInternal(false);
            cells = new Container[rows, columns];

            for (int r = 0; r < rows; r++)
            for (int c = 0; c < columns; c++)
            {
                cells[r, c] = new Container();
                var drawable = c < (content[r]?.Length ?? 0) ? content[r][c] : null;
                if (drawable != null) cells[r, c].Add(drawable);
                AddInternal(cells[r, c]);
            }

            layoutCells();
        }

        protected override void Update()
        {
            base.Update();
            layoutCells();
        }

        private void layoutCells()
        {
            if (cells.Length == 0) return;

            float[] widths = sizes(0, columnDimensions, columns);
            float[] heights = sizes(1, rowDimensions, rows);

            float y = 0;

            for (int r = 0; r < rows; r++)
            {
                float x = 0;

                for (int c = 0; c < columns; c++)
                {
                    cells[r, c].Position = new Vector2(x, y);
                    cells[r, c].Size = new Vector2(widths[c], heights[r]);
                    x += widths[c];
                }

                y += heights[r];
            }
        }

        private float[] sizes(int axis, Dimension[] dimensions, int count)
        {
            bool autoSized = (AutoSizeAxes & AxisFlag(axis)) != 0;
            float available = autoSized ? 0 : ChildSizeAxis(axis);
            var result = new float[count];
            var distributed = new List<int>();
            float used = 0;

            for (int i = 0; i < count; i++)
            {
                var d = i < dimensions.Length ? dimensions[i] : new Dimension();

                switch (d.Mode)
                {
                    case GridSizeMode.Absolute:
                        result[i] = d.Size;
                        break;

                    case GridSizeMode.Relative:
                        result[i] = d.Size * available;
                        break;

                    case GridSizeMode.AutoSize:
                        result[i] = contentSize(axis, i);
                        break;

                    default:
                        distributed.Add(i);
                        continue;
                }

                result[i] = Math.Clamp(result[i], d.MinSize, d.MaxSize);
                used += result[i];
            }

            foreach (int i in distributed)
            {
                var d = i < dimensions.Length ? dimensions[i] : new Dimension();
                // Each distributed cell gets an equal share of what is left and is clamped on its
                // own, so space a clamped cell gives up is not passed on to the others, unlike the
                // osu! framework, which redistributes it: two cells sharing 100 with one capped at
                // 20 get 20 and 50 here.
                result[i] = Math.Clamp(Math.Max(0, available - used) / distributed.Count, d.MinSize, d.MaxSize);
            }

            return result;
        }

        /// <summary>The largest content in a row (axis 1) or column (axis 0); content sized relative to its cell on that axis counts as 0.</summary>
        private float contentSize(int axis, int index)
        {
            float max = 0;

            for (int r = 0; r < rows; r++)
            for (int c = 0; c < columns; c++)
            {
                if ((axis == 0 ? c : r) != index || cells[r, c].Children.Count == 0) continue;

                var d = cells[r, c].Child;
                if (d.IsPresent && (d.RelativeSizeAxes & AxisFlag(axis)) == 0)
                    max = Math.Max(max, d.LayoutSize(axis));
            }

            return max;
        }
    }
}
