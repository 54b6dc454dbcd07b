/*
 * Wraps an int as an entity handle whose ordering, equality and hash all come from that int alone.
 */
namespace RalviRel.Fixels.World
{
    public struct EntityHandle
    {
        public EntityHandle(int handle)
        {
            this.handle = handle;
        }

        public int ToInt32()
        {
            return this.handle;
        }

        public static bool operator <(EntityHandle left, EntityHandle right)
        {
            return left.handle < right.handle;
        }

        public static bool operator >(EntityHandle left, EntityHandle right)
        {
            return left.handle > right.handle;
        }

        public static bool operator ==(EntityHandle a, EntityHandle b)
        {
            return a.handle == b.handle;
        }

        public static bool operator !=(EntityHandle a, EntityHandle b)
        {
            return !(a == b);
        }

        public override int GetHashCode()
        {
            return this.handle.GetHashCode();
        }

        /// <summary>
        /// Any non-EntityHandle argument, including null, yields false; otherwise it unboxes and
        /// defers to ==, keeping Equals consistent with GetHashCode.
        /// </summary>
        public override bool Equals(object obj)
        {
            return (obj is EntityHandle) && ((EntityHandle)obj == this);
        }

        private int handle;

        /// <summary>
        /// Since default(EntityHandle) also holds 0, an uninitialized handle compares equal to
        /// Invalid.
        /// </summary>
        public static readonly EntityHandle Invalid = new EntityHandle(0);
    }
}
