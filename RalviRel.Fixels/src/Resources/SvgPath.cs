/*
 * Reads SVG path data from an element's d attribute into typed commands with point arguments, and
 * computes a bounding box from them. FromXElement splits the data in front of each command letter,
 * maps the letter to a command type, and pairs the numbers that follow into Vector2 values.
 * GetBounds then walks these commands in order, keeping a current point that relative commands are
 * added to.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Globalization;
using System.Text.RegularExpressions;
using RalviRel.Algae;
using RalviRel.Algae.Graphics;

namespace RalviRel.Fixels.Resources
{
    /// <summary>
    /// Arguments are grouped per segment: one point for a move or line, three for a cubic curve,
    /// two for a quadratic curve.
    /// </summary>
    public class SvgPathCommand
    {
        public SvgPathCommandType Command { get; set; }
        public Vector2[] Arguments { get; set; }
    }

    public class SvgPath : SvgElement
    {
        public SvgPathCommand[] Commands { get; set; }

        /// <summary>
        /// Box around the points the path reaches, then mapped through Transform. Curves add only
        /// their end point; control points are not taken in. A close returns the current point to
        /// the start of its subpath, as the SVG path rules say.
        /// </summary>
        public override SvgBounds GetBounds()
        {
            // With no commands, or only closes, the result is Invalid run through Transform.
            var bounds = SvgBounds.Invalid;
            // Both begin at the origin, so a leading relative move is measured from (0, 0).
            var last = Vector2.Zero;
            var start = Vector2.Zero;
            foreach (var command in this.Commands)
            {
                // Handled before the argument loop, since a close usually has no arguments and the
                // loop below does not run for it.
                if (command.Command == SvgPathCommandType.End)
                {
                    last = start;
                }
                int i = 0;
                // A command may hold several segments, e.g. L 1 1 2 2 adds both points; for
                // curves, an argument count that is not a multiple of the segment size makes the
                // index below throw IndexOutOfRangeException.
                while (i < command.Arguments.Length)
                {
                    switch (command.Command)
                    {
                        case SvgPathCommandType.AbsoluteMoveTo:
                        case SvgPathCommandType.AbsoluteLineTo:
                            var absolutePoint = command.Arguments[i];
                            bounds = bounds.Expand(absolutePoint);
                            last = absolutePoint;
                            // Only the first point of a move starts a subpath; later points in the
                            // same move act as lines, e.g. M 0 0 5 5 sets start to (0, 0).
                            if (i == 0 && command.Command == SvgPathCommandType.AbsoluteMoveTo)
                            {
                                start = absolutePoint;
                            }
                            i++;
                            break;
                        case SvgPathCommandType.RelativeMoveTo:
                        case SvgPathCommandType.RelativeLineTo:
                            // Each pair is added to the point reached by the pair before it, e.g.
                            // m 10 10 5 0 gives (10, 10) and then (15, 10).
                            var relativePoint = command.Arguments[i] + last;
                            bounds = bounds.Expand(relativePoint);
                            last = relativePoint;
                            if (i == 0 && command.Command == SvgPathCommandType.RelativeMoveTo)
                            {
                                start = relativePoint;
                            }
                            i++;
                            break;
                        case SvgPathCommandType.AbsoluteCubicCurve:
                            var absoluteCubicEnd = command.Arguments[i + 2];
                            bounds = bounds.Expand(absoluteCubicEnd);
                            last = absoluteCubicEnd;
                            i += 3;
                            break;
                        case SvgPathCommandType.RelativeCubicCurve:
                            // All three points are relative to the same start point, not to each
                            // other, so the end point is the third plus last.
                            var relativeCubicEnd = command.Arguments[i + 2] + last;
                            bounds = bounds.Expand(relativeCubicEnd);
                            last = relativeCubicEnd;
                            i += 3;
                            break;
                        case SvgPathCommandType.AbsoluteQuadraticCurve:
                            var absoluteQuadraticEnd = command.Arguments[i + 1];
                            bounds = bounds.Expand(absoluteQuadraticEnd);
                            last = absoluteQuadraticEnd;
                            i += 2;
                            break;
                        case SvgPathCommandType.RelativeQuadraticCurve:
                            // The control point at i is skipped; only the end point, which is
                            // relative to the same last point, is added.
                            var relativeQuadraticEnd = command.Arguments[i + 1] + last;
                            bounds = bounds.Expand(relativeQuadraticEnd);
                            last = relativeQuadraticEnd;
                            i += 2;
                            break;
                        case SvgPathCommandType.End:
                            // Steps past any arguments a close carries, so the loop still ends.
                            i++;
                            break;
                    }
                }
            }

            return bounds.Transform(this.Transform);
        }

        public override void FromXElement(XElement element, SvgIdentifierCollection identifiers)
        {
            // http://www.w3.org/TR/2011/REC-SVG11-20110816/paths.html#PathData
            XAttribute dataAttribute = element.Attribute("d");
            // A missing or blank d attribute throws, and Commands keeps its old value.
            if ((dataAttribute == null) || (string.IsNullOrWhiteSpace(dataAttribute.Value)))
            {
                throw new InvalidOperationException("Path data is invalid.");
            }

            // The lookahead splits without dropping the letters, so each piece starts with its
            // letter, e.g. "M0 0L5 5z" gives "M0 0", "L5 5" and "z"; pieces that are only
            // whitespace are removed.
            string[] rawCommands = Regex.Split(dataAttribute.Value, @"(?=[mMlLhHvVcCsSqQtTaAzZ])").Where(c => !string.IsNullOrWhiteSpace(c)).ToArray();
            SvgPathCommand[] commands = new SvgPathCommand[rawCommands.Length];

            int j = 0;
            foreach (var rawCommand in rawCommands)
            {
                SvgPathCommandType type;
                // The letters h, v, s, t and a also start pieces in the split but reach the final
                // else and throw, as does any text before the first letter.
                if (rawCommand[0] == 'm')
                {
                    type = SvgPathCommandType.RelativeMoveTo;
                }
                else if (rawCommand[0] == 'M')
                {
                    type = SvgPathCommandType.AbsoluteMoveTo;
                }
                else if (rawCommand[0] == 'l')
                {
                    type = SvgPathCommandType.RelativeLineTo;
                }
                else if (rawCommand[0] == 'L')
                {
                    type = SvgPathCommandType.AbsoluteLineTo;
                }
                else if (rawCommand[0] == 'c')
                {
                    type = SvgPathCommandType.RelativeCubicCurve;
                }
                else if (rawCommand[0] == 'C')
                {
                    type = SvgPathCommandType.AbsoluteCubicCurve;
                }
                else if (rawCommand[0] == 'q')
                {
                    type = SvgPathCommandType.RelativeQuadraticCurve;
                }
                else if (rawCommand[0] == 'Q')
                {
                    type = SvgPathCommandType.AbsoluteQuadraticCurve;
                }
                else if ((rawCommand[0] == 'z') || (rawCommand[0] == 'Z'))
                {
                    type = SvgPathCommandType.End;
                }
                else
                {
                    throw new ArgumentException("Invalid or unsupported command type.");
                }

                // Numbers may be split by spaces, commas or a sign, e.g. "1-2" gives 1 and -2, and
                // ".5.5" gives .5 and .5; InvariantCulture keeps '.' as the decimal point in every
                // locale.
                var rawArguments =
                    Regex
                        .Matches(rawCommand.Substring(1), @"[-+]?[0-9]*\.?[0-9]+([eE][-+]?[0-9]+)?")
                        .Cast<Match>()
                        .Select(m => float.Parse(m.Value, CultureInfo.InvariantCulture))
                        .ToArray();
                // Integer division drops an odd last number, e.g. five numbers give two points.
                var arguments = new Vector2[rawArguments.Length / 2];

                for (int i = 0; i < arguments.Length; i++)
                {
                    var index = i * 2;
                    arguments[i] = new Vector2(rawArguments[index], rawArguments[index + 1]);
                }

                // Each piece either adds one command here or throws, so j fills the array exactly.
                commands[j++] = new SvgPathCommand { Command = type, Arguments = arguments };
            }

            // Assigned only after every piece has parsed, so a throw above leaves the previous
            // Commands in place.
            this.Commands = commands;

            // Runs after the path data is in place; a parse failure above skips it.
            base.FromXElement(element, identifiers);
        }
    }
}
