/*
 * A drawable node that owns a collection of child elements, keeps one parent link set by
 * OnAttached and cleared by OnDetached, and raises Selected, Deselected and Activated events. Draw
 * combines the matrix passed in with the element's own local transform, so a caller walking the
 * tree passes down the ancestors' accumulated matrix.
 */
using System;

using RalviRel.Algae;
using RalviRel.Fixels.Core;

namespace RalviRel.Fixels.Swift
{
    public class Element
    {
        // properties
        public Element Parent { get; private set; }
        public ElementCollection Elements { get; private set; }
        public ElementTransform Transform { get; set; }
        public Transition Transition { get; private set; }

        public float Width { get; set; }
        public float Height { get; set; }

        public int Priority { get; set; }
        public string Text { get; set; }
        public Color Color { get; set; }

        // methods
        public Element()
        {
            this.Elements = new ElementCollection(this);
        }

        // event methods
        public virtual void OnAttached(Element parent)
        {
            // An element keeps at most one parent, so it must go through OnDetached before it can
            // be attached again.
            if (Parent != null)
            {
                throw new InvalidOperationException("Element is already attached to another.");
            }
            if (parent == this)
            {
                throw new InvalidOperationException("Cannot attach element to self.");
            }

            this.Parent = parent;
        }
        public virtual void OnDetached()
        {
            this.Parent = null;
        }

        // events
        public event EventHandler Selected;
        /// <summary>
        /// Raises Selected with empty arguments; with no subscribers nothing happens.
        /// </summary>
        public virtual void OnSelected()
        {
            if (Selected != null)
            {
                Selected(this, EventArgs.Empty);
            }
        }

        public event EventHandler Deselected;
        public virtual void OnDeselected()
        {
            if (Deselected != null)
            {
                Deselected(this, EventArgs.Empty);
            }
        }

        public event EventHandler Activated;
        public virtual void OnActivated()
        {
            if (Activated != null)
            {
                Activated(this, EventArgs.Empty);
            }
        }

        // draw methods
        public virtual void Draw(Matrix parent, SwiftContext context)
        {
            // Draws only this element, with the parent matrix times its local transform; the
            // children in Elements are not visited here.
            context.DrawElement(parent * this.Transform.Local, this);
        }
    }
}
