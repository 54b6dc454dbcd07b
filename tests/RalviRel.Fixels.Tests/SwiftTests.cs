/*
 * Drives SwiftContext and Element against a GraphicsDevice whose TextCalls record each text draw.
 * The tests check the view matrices built down an element tree, the order of Selected and
 * Deselected events as focus moves, and that an element's Elements collection keeps each child
 * under one parent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalviRel.Algae;
using RalviRel.Algae.Graphics;
using RalviRel.Algae.Platform;
using RalviRel.Fixels.Swift;
using Xunit;

namespace RalviRel.Fixels.Tests
{
    public class SwiftTests
    {
        /// <summary>
        /// Builds an element at the given position with the same scale on both axes.
        /// </summary>
        static Element Text(string text, float x, float y, float scale = 1)
        {
            return new Element { Text = text, Transform = new ElementTransform { Position = new Vector2(x, y), Scale = new Vector2(scale) } };
        }

        [Fact]
        public void ContextWritesEveryElementDownTheTreeWithCombinedTransforms()
        {
            var device = new GraphicsDevice(new Display());
            var root = Text("root", 1, 0);
            var child = Text("child", 0, 2, 2);
            root.Elements.Add(child);
            child.Elements.Add(Text("grandchild", 10, 0));
            var projection = Matrix.Scale(new Vector3(0.5f, 0.5f, 1));
            new SwiftContext(device) { Root = root, Projection = projection }.Draw();

            Assert.Equal(new[] { "root", "child", "grandchild" }, device.TextCalls.Select(t => t.Text));
            var view = device.TextCalls.Select(t => t.View).ToArray();
            // Calls run parent first, and each position is scaled by its ancestors: the
            // grandchild's x is 1 + 0 + 2 × 10 = 21, because the child's scale of 2 applies to its
            // offset.
            Assert.Equal(new[] { 1.0f, 1.0f, 21.0f }, view.Select(v => v.M14));
            Assert.Equal(new[] { 0.0f, 2.0f, 2.0f }, view.Select(v => v.M24));
            // The grandchild's view scale of 2 is inherited from the child, while each call
            // carries the projection separately rather than folded into the view.
            Assert.Equal(2.0f, view[2].M11, 3);
            Assert.All(device.TextCalls, t => Assert.Equal(0.5f, t.Projection.M11, 3));
        }

        [Fact]
        public void SetFocusDeselectsOldBeforeSelectingNewAndIgnoresSameElement()
        {
            var log = new List<string>();
            var a = new Element { Text = "a" };
            var b = new Element { Text = "b" };
            foreach (var element in new[] { a, b })
            {
                element.Selected += (s, e) => log.Add(((Element)s).Text + "+");
                element.Deselected += (s, e) => log.Add(((Element)s).Text + "-");
            }
            var context = new SwiftContext(new GraphicsDevice(new Display()));

            context.SetFocus(a);
            // Focusing the element already in focus raises no event.
            context.SetFocus(a);
            context.SetFocus(b);
            context.SetFocus(null);

            // The old element's Deselected comes before the new one's Selected, and null only
            // deselects.
            Assert.Equal(new[] { "a+", "a-", "b+", "b-" }, log);
            Assert.Null(context.Focus);
        }

        [Fact]
        public void ElementTakesOneParentUntilRemoved()
        {
            var first = new Element();
            var second = new Element();
            var item = new Element();
            first.Elements.Add(item);

            // The failed add leaves the target collection unchanged.
            Assert.Throws<InvalidOperationException>(() => second.Elements.Add(item));
            Assert.Empty(second.Elements);
            var lone = new Element();
            Assert.Throws<InvalidOperationException>(() => lone.Elements.Add(lone));

            Assert.True(first.Elements.Remove(item));
            // Remove returns false once the element is gone; after removal the element can join
            // another parent.
            Assert.False(first.Elements.Remove(item));
            second.Elements.Add(item);
            Assert.Same(second, item.Parent);
            Assert.Empty(first.Elements);
        }
    }
}
