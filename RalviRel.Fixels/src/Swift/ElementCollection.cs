using System.Collections;
using System.Collections.Generic;

namespace RalviRel.Fixels.Swift
{
    /// <summary>
    /// The children of an element, in the order they were added.
    /// </summary>
    public class ElementCollection : IEnumerable<Element>
    {
        private Element owner;
        private List<Element> elements = new List<Element>();

        public ElementCollection(Element owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Attaches the element to the owner; an element that already has a parent throws.
        /// </summary>
        public void Add(Element element)
        {
            element.OnAttached(this.owner);
            this.elements.Add(element);
        }

        /// <summary>
        /// Detaches the element if it is a child here.
        /// </summary>
        public bool Remove(Element element)
        {
            if (this.elements.Remove(element))
            {
                element.OnDetached();
                return true;
            }
            return false;
        }

        public IEnumerator<Element> GetEnumerator()
        {
            return this.elements.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.elements.GetEnumerator();
        }
    }
}
