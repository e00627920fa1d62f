/*
 * Wraps a display check area model for data binding: each property reads or writes the wrapped
 * object and raises change notifications, and the view model keeps only the two bounds as its own
 * state. The area's position is stored 0-based but shown 1-based through PositionX and PositionY.
 * Setting a coordinate clamps it to the range 0 to the matching bound, then re-applies the size on
 * that axis so a rectangle's far edge stays within the bound. Size and similarity changes also
 * raise notifications for the derived pixel counts, and circle areas throw when sized or counted.
 */
using System;
using System.Drawing;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestData;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TreeUtilities_MVVM;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.ViewModel
{
    public class CDisplayCheckAreaViewModel : NotificationObject
    {
        /// <summary>
        /// Every property works directly on this wrapped model, which callers can also reach
        /// through DisplayCheckArea.
        /// </summary>
        private CDisplayCheckArea m_DisplayCheckArea;
        public CDisplayCheckArea DisplayCheckArea
        {
            get
            {
                return m_DisplayCheckArea;
            }
        }
        public CDisplayCheckArea.EAreaType AreaType
        {
            get
            {
                return m_DisplayCheckArea.AreaType;
            }
            set
            {
                if (m_DisplayCheckArea.AreaType == value)
                    return;
                m_DisplayCheckArea.AreaType = value;
                OnPropertyChanged("AreaType");
            }
        }
        public int Id
        {
            get
            {
                return m_DisplayCheckArea.Id;
            }
            set
            {
                if (m_DisplayCheckArea.Id == value)
                    return;
                m_DisplayCheckArea.Id = value;
                OnPropertyChanged("Id");
            }
        }
        public Point Position
        {
            get
            {
                return m_DisplayCheckArea.Position;
            }
            set
            {
                // The +1 turns the raw point into the 1-based form that PositionX and PositionY
                // expect, and they subtract it again: Point(10, 20) is stored as (10, 20) after
                // clamping.
                PositionX = value.X + 1;
                PositionY = value.Y + 1;
                OnPropertyChanged("Position");
            }
        }
        /// <summary>
        /// Bounds for the 0-based position and for position plus size on each axis; they are set
        /// only by the constructor.
        /// </summary>
        private int m_MaxWidth;
        private int m_MaxHeight;
        public int PositionX
        {
            get
            {
                return m_DisplayCheckArea.Position.X + 1;
            }
            set
            {
                // Converts the 1-based input to the stored 0-based coordinate; the unchanged-value
                // check runs before clamping.
                --value;
                if (m_DisplayCheckArea.Position.X == value)
                    return;
                if (value > m_MaxWidth)
                {
                    value = m_MaxWidth;
                }
                if (value < 0)
                    value = 0;
                // The position must be stored before the width is re-applied, because the width
                // clamp reads the new X.
                m_DisplayCheckArea.Position = new Point(value, m_DisplayCheckArea.Position.Y);
                // Re-running the width setter with its own value shrinks the width if the moved
                // rectangle now passes m_MaxWidth.
                SizeWidth = SizeWidth; // reset with fix if out of screen
                OnPropertyChanged("PositionX");
            }
        }
        public int PositionY
        {
            get
            {
                return m_DisplayCheckArea.Position.Y + 1;
            }
            set
            {
                // Same 1-based to 0-based conversion and clamping as PositionX, on the vertical
                // axis against m_MaxHeight.
                --value;
                if (m_DisplayCheckArea.Position.Y == value)
                    return;
                if (value > m_MaxHeight)
                {
                    value = m_MaxHeight;
                }
                if (value < 0)
                    value = 0;
                m_DisplayCheckArea.Position = new Point(m_DisplayCheckArea.Position.X, value);
                // Stored Y is updated first so the height clamp uses the new position.
                SizeHeight = SizeHeight; // reset with fix if out of screen
                OnPropertyChanged("PositionY");
            }
        }
        public Size Size
        {
            get
            {
                return m_DisplayCheckArea.Size;
            }
            set
            {
                // Width is applied before height; each goes through its own setter and is clamped
                // there.
                SizeWidth = value.Width;
                SizeHeight = value.Height;
                OnPropertyChanged("Size");
            }
        }
        public int SizeWidth
        {
            get
            {
                return m_DisplayCheckArea.Size.Width;
            }
            set
            {
                // A width below 1 is raised to 1 before the bound check.
                if (value < 1)
                {
                    value = 1;
                }

                // Only RECT is clamped so that X plus width fits the bound: with m_MaxWidth 800
                // and X 700, a width of 200 becomes 100. Area types other than RECT and CIRCLE
                // pass unclamped.
                switch (AreaType)
                {
                    case CDisplayCheckArea.EAreaType.RECT:
                        if (m_DisplayCheckArea.Position.X + value > m_MaxWidth)
                        {
                            value = m_MaxWidth - m_DisplayCheckArea.Position.X;
                        }
                        break;
                    case CDisplayCheckArea.EAreaType.CIRCLE:
                        throw new NotImplementedException();
                }

                // No unchanged-value check, so the three notifications are raised on every set,
                // including the re-apply from PositionX.
                m_DisplayCheckArea.Size = new Size(value, m_DisplayCheckArea.Size.Height);
                OnPropertyChanged("SizeWidth");
                OnPropertyChanged("PixelToCheck");
                OnPropertyChanged("PixelMatching");
            }
        }
        public int SizeHeight
        {
            get
            {
                return m_DisplayCheckArea.Size.Height;
            }
            set
            {
                // Height follows the same rules as SizeWidth, checked against Y and m_MaxHeight.
                if (value < 1)
                {
                    value = 1;
                }

                switch (AreaType)
                {
                    case CDisplayCheckArea.EAreaType.RECT:
                        if (m_DisplayCheckArea.Position.Y + value > m_MaxHeight)
                        {
                            value = m_MaxHeight - m_DisplayCheckArea.Position.Y;
                        }
                        break;
                    case CDisplayCheckArea.EAreaType.CIRCLE:
                        throw new NotImplementedException();
                }
                m_DisplayCheckArea.Size = new Size(m_DisplayCheckArea.Size.Width, value);
                OnPropertyChanged("SizeHeight");
                OnPropertyChanged("PixelToCheck");
                OnPropertyChanged("PixelMatching");
            }
        }
        public double Tolerance
        {
            get
            {
                return m_DisplayCheckArea.Tolerance;
            }
            set
            {
                if (m_DisplayCheckArea.Tolerance == value)
                    return;
                m_DisplayCheckArea.Tolerance = value;
                OnPropertyChanged("Tolerance");
            }
        }
        public string Comment
        {
            get
            {
                return m_DisplayCheckArea.Comment;
            }
            set
            {
                if (m_DisplayCheckArea.Comment == value)
                    return;
                m_DisplayCheckArea.Comment = value;
                OnPropertyChanged("Comment");
            }
        }

        public double MatchSimilarity
        {
            get
            {
                // Rounded to four decimals for display only; the setter compares against the
                // stored unrounded value, and PixelMatching uses the unrounded value.
                return Math.Round(m_DisplayCheckArea.MatchSimilarity, 4); 
            }
            set
            {
                if (m_DisplayCheckArea.MatchSimilarity == value)
                    return;
                m_DisplayCheckArea.MatchSimilarity = value;
                OnPropertyChanged("MatchSimilarity");
                OnPropertyChanged("PixelMatching");
            }
        }

        public int PixelToCheck
        {
            get
            {
                // RECT counts width times height; area types other than RECT and CIRCLE count 0.
                switch (AreaType)
                {
                    case CDisplayCheckArea.EAreaType.RECT:
                        return Size.Width * Size.Height;
                    case CDisplayCheckArea.EAreaType.CIRCLE:
                        throw new NotImplementedException();
                }
                return 0;
            }
        }

        public int PixelMatching
        {
            get
            {
                // Truncates toward zero: a 100 by 50 rectangle is 5000 pixels, and at a similarity
                // of 0.9567 it gives 4783.
                return (int)(PixelToCheck * m_DisplayCheckArea.MatchSimilarity);
            }
        }

        /// <summary>
        /// Raises the similarity and pixel-count notifications without setting anything, for a
        /// caller that changed the wrapped model directly.
        /// </summary>
        public void NotifyMatchSimilarityChanged()
        {
            OnPropertyChanged("MatchSimilarity");
            OnPropertyChanged("PixelToCheck");
            OnPropertyChanged("PixelMatching");
        }

        /// <summary>
        /// The incoming area is not clamped here; the bounds apply only when a position or size is
        /// set later.
        /// </summary>
        public CDisplayCheckAreaViewModel(CDisplayCheckArea a_DisplayCheckArea, int a_MaxWidth, int a_MaxHeight)
        {
            m_DisplayCheckArea = a_DisplayCheckArea;
            m_MaxWidth = a_MaxWidth;
            m_MaxHeight = a_MaxHeight;
        }


    }
}
