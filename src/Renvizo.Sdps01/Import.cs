using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using Renvizo.Drawing;

namespace Renvizo.Sdps01
{
    /// <summary>
    /// Reads a symbol in the Sdps01 text form into a drawing: the header line "SDPS01", then one
    /// item a line (layer, line, rect, text, point, attribute; see the README). Anything else
    /// throws a FormatException.
    /// </summary>
    public class Import
    {
        /// <summary>A character's height as a share of the em height.</summary>
        public const float CharacterHeightRatio = 0.7F;

        private readonly TextSizeConversionMode mode;

        public Import(TextSizeConversionMode mode)
        {
            this.mode = mode;
        }

        /// <summary>Reads the whole symbol into a scratch drawing first, so one that fails writes nothing.</summary>
        public void LoadFromStream(DrawingView drawing, Stream stream)
        {
            string text = new StreamReader(stream).ReadToEnd();
            this.Load(new DrawingView(), text);
            this.Load(drawing, text);
        }

        private void Load(DrawingView drawing, string text)
        {
            StringReader reader = new StringReader(text);
            Layer layer = null;
            DrawObject last = null;
            bool header = false;
            int lineNumber = 0;
            for (string line = reader.ReadLine(); line != null; line = reader.ReadLine())
            {
                lineNumber++;
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#", StringComparison.Ordinal))
                {
                    continue;
                }
                if (!header)
                {
                    if (line != "SDPS01")
                    {
                        throw new FormatException("Not an Sdps01 symbol: the first line is not SDPS01.");
                    }
                    header = true;
                    continue;
                }
                string[] words = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                string rest = line.Substring(words[0].Length).Trim();
                DrawObject shape = null;
                switch (words[0])
                {
                    case "layer":
                        layer = drawing.Layers[rest] ?? drawing.Layers.Add(rest);
                        break;
                    case "attribute":
                        string[] attribute = rest.Split(new char[] { ' ', '\t' }, 2);
                        ExtraData.SetRootDrawObjectAttribute(drawing.DrawObjects, attribute[0], attribute.Length > 1 ? attribute[1].Trim() : string.Empty);
                        break;
                    case "line":
                        shape = new Line() { StartPoint = Point(words, 1, lineNumber), EndPoint = Point(words, 3, lineNumber) };
                        break;
                    case "rect":
                        shape = new RectangleDrawObject() { Rectangle = new RectangleF(Point(words, 1, lineNumber), new SizeF(Point(words, 3, lineNumber))) };
                        break;
                    case "text":
                        if (words.Length < 5)
                        {
                            throw new FormatException("Line " + lineNumber + ": text needs a position, a height and words.");
                        }
                        shape = new TextDrawObject()
                        {
                            Position = Point(words, 1, lineNumber),
                            Height = this.ConvertHeight(Number(words, 3, lineNumber)),
                            Text = string.Join(" ", words, 4, words.Length - 4)
                        };
                        break;
                    case "point":
                        if (last == null)
                        {
                            throw new FormatException("Line " + lineNumber + ": a point needs a shape before it.");
                        }
                        last.AddConnectionPoint(Point(words, 1, lineNumber));
                        break;
                    default:
                        throw new FormatException("Line " + lineNumber + ": unknown item '" + words[0] + "'.");
                }
                if (shape != null)
                {
                    shape.Layer = layer;
                    drawing.DrawObjects.Add(shape);
                    last = shape;
                }
            }
            if (!header)
            {
                throw new FormatException("Not an Sdps01 symbol: it is empty.");
            }
        }

        private float ConvertHeight(float height)
        {
            switch (this.mode)
            {
                case TextSizeConversionMode.CharacterHeightToEmHeight:
                    return height / CharacterHeightRatio;
                case TextSizeConversionMode.EmHeightToCharacterHeight:
                    return height * CharacterHeightRatio;
                default:
                    return height;
            }
        }

        private static PointF Point(string[] words, int index, int lineNumber)
        {
            return new PointF(Number(words, index, lineNumber), Number(words, index + 1, lineNumber));
        }

        private static float Number(string[] words, int index, int lineNumber)
        {
            float value;
            if (index >= words.Length || !float.TryParse(words[index], NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                throw new FormatException("Line " + lineNumber + ": a number is missing or wrong.");
            }
            return value;
        }
    }
}
