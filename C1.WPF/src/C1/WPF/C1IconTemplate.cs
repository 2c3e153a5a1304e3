using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace C1.WPF
{
    /// <summary>
    /// Template is the XAML content property, so a DataTemplate written inside the element lands in
    /// Template. When it is unset, icons come from the factory delegate.
    /// </summary>
    [ContentProperty(nameof(Template))]
    public class C1IconTemplate
    {
        private Func<C1Icon> _factory;
        private DataTemplate _template;

        /// <summary>
        /// Create a new instance of the <see cref="C1IconTemplate"/>.
        /// </summary>
        public C1IconTemplate()
        {
        }

        /// <summary>
        /// Creates a new instance of <see cref="C1IconTemplate"/>.
        /// </summary>
        /// <param name="createIcon">A function that will be used to create the icon.</param>
        public C1IconTemplate(Func<C1Icon> createIcon)
        {
            _factory = createIcon;
        }

        /// <summary>
        /// Gets or sets the <see cref="DataTemplate"/> for the icon.
        /// The template value in XAML must be a <see cref="DataTemplate"/> object.
        /// The control template must contain an icon content of <see cref="C1Icon"/> type as root element.
        /// </summary>
        /// <remarks>
        /// If <see cref="Template"/> is set, the <see cref="CreateIcon"/> would return the icon created by this template.
        /// Otherwise, <see cref="CreateIcon"/> creates the icon using predefined method.
        /// </remarks>
        public DataTemplate Template
        {
            get { return _template; }
            set { _template = value; }
        }

        /// <summary>
        /// Creates the icon. If the <see cref="Template"/> value is set, the icon is created from the template, otherwise the icon instance is created from this <see cref="C1IconTemplate"/>.
        /// </summary>
        public C1Icon CreateIcon()
        {
            // Template takes precedence over the factory. If the template root is not a C1Icon,
            // the result is null and the factory is not used as a fallback.
            if (Template != null)
            {
                return DataTemplateEx.CreateContent(Template) as C1Icon;
            }
            // With neither Template nor a factory, for example after the parameterless
            // constructor, this returns null.
            return _factory?.Invoke();
        }

        /// <summary>
        /// Each shared template holds a factory, so every CreateIcon call builds a fresh
        /// C1PathIcon. One icon element is therefore never shared between two visual parents.
        /// </summary>
        private static C1IconTemplate _edit = new C1IconTemplate(() => {
            return new C1PathIcon
            {
                Data = "M1.5117188,9.0410156 L1.03125,10.96875 L2.9589844,10.488281 C2.9199219,10.308594 2.8564453,10.138672 2.7685547,9.9785156 C2.6806641,9.8183594 2.5742188,9.6757813 2.4492188,9.5507813 C2.3242188,9.4257813 2.1816406,9.3193359 2.0214844,9.2314453 C1.861328,9.1435547 1.6914061,9.0800781 1.5117188,9.0410156 z M8.25,2.0332031 L1.9101563,8.3671875 C2.3242188,8.5039063 2.6806641,8.7216797 2.9794922,9.0205078 C3.2783201,9.3193359 3.4960935,9.6757813 3.6328125,10.089844 L9.9667969,3.75 z M10.03125,0.75 C9.8828125,0.75 9.7529297,0.77050781 9.6416016,0.81152344 C9.5302734,0.85253906 9.4267578,0.90820313 9.3310547,0.97851563 C9.2353516,1.0488281 9.1445313,1.1289063 9.0585938,1.21875 C8.9726563,1.3085938 8.8808594,1.4023438 8.7832031,1.5 L10.5,3.2167969 C10.597656,3.1191406 10.691406,3.0273438 10.78125,2.9414063 C10.871094,2.8554688 10.951172,2.7646484 11.021484,2.6689453 C11.091797,2.5732422 11.147461,2.4697266 11.188477,2.3583984 C11.229492,2.2470703 11.25,2.1171875 11.25,1.96875 C11.25,1.8007813 11.217773,1.6435547 11.15332,1.4970703 C11.088867,1.3505859 11.000977,1.2216797 10.889648,1.1103516 C10.77832,0.99902344 10.649414,0.91113281 10.50293,0.84667969 C10.356445,0.78222656 10.199219,0.75 10.03125,0.75 z M10.037109,0 C10.306641,0 10.560547,0.051757813 10.798828,0.15527344 C11.037109,0.25878906 11.245117,0.39941406 11.422852,0.57714844 C11.600586,0.75488281 11.741211,0.96289063 11.844727,1.2011719 C11.948242,1.4394531 12,1.6933594 12,1.9628906 C12,2.2207031 11.951172,2.4707031 11.853516,2.7128906 C11.755859,2.9550781 11.613281,3.1699219 11.425781,3.3574219 L3.7089844,11.074219 L0,12 L0.92578125,8.2910156 L8.6425781,0.57421875 C8.8300781,0.38671875 9.0449219,0.24414063 9.2871094,0.14648438 C9.5292969,0.048828125 9.7792969,0 10.037109,0 z"
            };
        });
        /// <summary>
        /// Gets an icon template for 'edit' icon
        /// </summary>
        public static C1IconTemplate Edit
        {
            get { return _edit; }
            // The setter is private, so callers cannot swap out the shared static template. They
            // can still assign Template on the shared instance, and that change is visible
            // everywhere it is used.
            private set
            {
                _edit = value;
            }
        }

        private static C1IconTemplate _asterisk = new C1IconTemplate(() => {
            return new C1PathIcon
            {
                Data = "M5.625,0 L6.375,0 L6.375,5.3496094 L11.009766,2.671875 L11.384766,3.328125 L6.75,6 L11.384766,8.671875 L11.009766,9.328125 L6.375,6.6503906 L6.375,12 L5.625,12 L5.625,6.6503906 L0.99023438,9.328125 L0.61523438,8.671875 L5.25,6 L0.61523438,3.328125 L0.99023438,2.671875 L5.625,5.3496094 z"
            };
        });
        /// <summary>
        /// Gets an icon template: 'asterisk'
        /// </summary>
        public static C1IconTemplate Asterisk
        {
            get { return _asterisk; }
            private set
            {
                _asterisk = value;
            }
        }

        private static C1IconTemplate _arrowUp = new C1IconTemplate(() => {
            return new C1PathIcon
            {
                Data = "M6,0.03515625 L11.513672,5.5488281 10.986328,6.0761719 6.375,1.4648438 6.375,13.249968 5.625,13.249968 5.625,1.4648438 1.0136719,6.0761719 0.48632821,5.5488281 z"
            };
        });
        /// <summary>
        /// Gets an icon template for arrow-up icon
        /// </summary>
        public static C1IconTemplate ArrowUp
        {
            get { return _arrowUp; }
            private set
            {
                _arrowUp = value;
            }
        }

        private static C1IconTemplate _arrowDown = new C1IconTemplate(() => {
            return new C1PathIcon
            {
                Data = "M5.8200994,0.03191798 L5.9252143,11.817633 10.495504,7.1649453 11.027561,7.6876123 5.5629587,13.250737 0,7.7859656 0.52265072,7.2538917 5.1751995,11.824322 5.0700846,0.038607212 z"
            };
        });
        /// <summary>
        /// Gets an icon template for arrow-down icon
        /// </summary>
        public static C1IconTemplate ArrowDown
        {
            get { return _arrowDown; }
            private set
            {
                _arrowDown = value;
            }
        }

        private static C1IconTemplate _chevronUp = new C1IconTemplate(() => {
            return new C1PathIcon
            {
                Data = "M6,2.4667969 L11.982422,8.4550781 L11.455078,8.9824219 L6,3.5332031 L0.54492182,8.9824219 L0.017578125,8.4550781 z"
            };
        });
        /// <summary>
        /// Gets an icon template for chevron-up icon
        /// </summary>
        public static C1IconTemplate ChevronUp
        {
            get { return _chevronUp; }
            private set
            {
                _chevronUp = value;
            }
        }

        private static C1IconTemplate _chevronDown = new C1IconTemplate(() => {
            return new C1PathIcon
            {
                Data = "M0.63867193,2.7363281 L6,8.0976563 L11.361328,2.7363281 L11.888672,3.2636719 L6,9.1523438 L0.11132813,3.2636719 z"
            };
        });
        /// <summary>
        /// Gets an icon template for chevron-down icon
        /// </summary>
        public static C1IconTemplate ChevronDown
        {
            get { return _chevronDown; }
            private set
            {
                _chevronDown = value;
            }
        }

        private static C1IconTemplate _chevronLeft = new C1IconTemplate(() => {
            return new C1PathIcon
            {
                Data = "M8.4550781,0.017578125 L8.9824219,0.54492182 L3.5332031,6 L8.9824219,11.455078 L8.4550781,11.982422 L2.4667969,6 z"
            };
        });
        /// <summary>
        /// Gets an icon template for chevron-left icon
        /// </summary>
        public static C1IconTemplate ChevronLeft
        {
            get { return _chevronLeft; }
            private set
            {
                _chevronLeft = value;
            }
        }

        private static C1IconTemplate _chevronRight = new C1IconTemplate(() => {
            return new C1PathIcon
            {
                Data = "M3.5449219,0.017578125 L9.5332031,6 L3.5449219,11.982422 L3.0175781,11.455078 L8.4667969,6 L3.0175781,0.54492182 z"
            };
        });
        /// <summary>
        /// Gets an icon template for chevron-right icon
        /// </summary>
        public static C1IconTemplate ChevronRight
        {
            get { return _chevronRight; }
            private set
            {
                _chevronRight = value;
            }
        }

        /// <summary>
        /// The triangle icons are 12 units wide along the flat edge and 8 units along the point.
        /// The horizontal ones are 12 by 8 and the vertical ones are 8 by 12.
        /// </summary>
        private static C1IconTemplate _triangleNorth = new C1IconTemplate(() =>
        {
            return new C1PolygonIcon
            {
                IsClosed = true,
                Points = new List<Point>
                {
                    new Point(0, 8), new Point(12, 8), new Point(6,0)
                }.ToArray()
            };
        });
        /// <summary>
        /// Gets an icon template for triangle-north icon
        /// </summary>
        public static C1IconTemplate TriangleNorth
        {
            get { return _triangleNorth; }
            private set
            {
                _triangleNorth = value;
            }
        }

        private static C1IconTemplate _triangleSouth = new C1IconTemplate(() =>
        {
            return new C1PolygonIcon
            {
                IsClosed = true,
                Points = new List<Point>
                {
                    new Point(0, 0), new Point(12, 0), new Point(6,8)
                }.ToArray()
            };
        });
        /// <summary>
        /// Gets an icon template for triangle-south icon
        /// </summary>
        public static C1IconTemplate TriangleSouth
        {
            get { return _triangleSouth; }
            private set
            {
                _triangleSouth = value;
            }
        }

        private static C1IconTemplate _triangleEast = new C1IconTemplate(() =>
        {
            return new C1PolygonIcon
            {
                IsClosed = true,
                Points = new List<Point>
                {
                    new Point(0, 0), new Point(0, 12), new Point(8,6)
                }.ToArray()
            };
        });
        /// <summary>
        /// Gets an icon template for triangle-east icon
        /// </summary>
        public static C1IconTemplate TriangleEast
        {
            get { return _triangleEast; }
            private set
            {
                _triangleEast = value;
            }
        }

        private static C1IconTemplate _triangleWest = new C1IconTemplate(() =>
        {
            return new C1PolygonIcon
            {
                IsClosed = true,
                Points = new List<Point>
                {
                    new Point(8, 0), new Point(8, 12), new Point(0,6)
                }.ToArray()
            };
        });
        /// <summary>
        /// Gets an icon template for triangle-west icon
        /// </summary>
        public static C1IconTemplate TriangleWest
        {
            get { return _triangleWest; }
            private set
            {
                _triangleWest = value;
            }
        }

        /// <summary>
        /// The corner triangles use an 8 by 8 box with the right angle in the named corner.
        /// South-east has it at (8,8) and north-east has it at (8,0).
        /// </summary>
        private static C1IconTemplate _triangleSouthEast = new C1IconTemplate(() =>
        {
            return new C1PolygonIcon
            {
                IsClosed = true,
                Points = new List<Point>
                {
                    new Point(0, 8), new Point(8, 8), new Point(8,0)
                }.ToArray()
            };
        });
        /// <summary>
        /// Gets an icon template for triangle-south-east icon
        /// </summary>
        public static C1IconTemplate TriangleSouthEast
        {
            get { return _triangleSouthEast; }
            private set
            {
                _triangleSouthEast = value;
            }
        }

        private static C1IconTemplate _triangleNorthEast = new C1IconTemplate(() =>
        {
            return new C1PolygonIcon
            {
                IsClosed = true,
                Points = new List<Point>
                {
                    new Point(8, 0), new Point(8, 8), new Point(0,0)
                }.ToArray()
            };
        });
        /// <summary>
        /// Gets an icon template for triangle-north-east icon
        /// </summary>
        public static C1IconTemplate TriangleNorthEast
        {
            get { return _triangleNorthEast; }
            private set
            {
                _triangleNorthEast = value;
            }
        }

        private static C1IconTemplate _star = new C1IconTemplate(() =>
        {
            // 5-point star icon
            const int p = 5;
            // Points are computed on a 100 by 100 box with radius 50 around the centre (50,50).
            // The icon is expected to scale the polygon to its own size.
            Size size = new Size(100, 100);
            double cx = size.Width / 2, cy = size.Height / 2;
            Point[] l = new Point[p];
            // The vertex index (i*2)%5 visits the five outer points in the order 0,2,4,1,3.
            // Joining every second point draws the crossing star outline rather than a pentagon.
            for (int i = 0; i < p; i++)
            {
                // The angle is measured clockwise from the top, with sine for X and cosine
                // subtracted for Y. For i=0 the angle is 0, giving (50,0), the top point. For i=1
                // the index is 2, the angle is 144°, and the point is about (79.4, 90.5).
                l[i].X = (float)(cx + Math.Sin(Math.PI * 2 / p * ((i * 2) % p)) * size.Width / 2);
                l[i].Y = (float)(cy - Math.Cos(Math.PI * 2 / p * ((i * 2) % p)) * size.Height / 2);
            }

            return new C1PolygonIcon
            {
                IsClosed = true,
                Points = l
            };
        });
        /// <summary>
        /// Gets an icon template for star icon
        /// </summary>
        public static C1IconTemplate Star5
        {
            get { return _star; }
            private set
            {
                _star = value;
            }
        }
    }
}
