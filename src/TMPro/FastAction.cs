/*
 * Keeps ordered callback lists for zero to three arguments, all built the same way: a linked list
 * holds the callbacks in the order they were added, and a dictionary maps each callback to its
 * list node so that Add can reject duplicates and Remove can unlink a node without scanning. Call
 * walks the list from the front and invokes each callback with the arguments it was given. The two
 * collections must always change together, which only Add and Remove do.
 */
using System;
using System.Collections.Generic;

namespace TMPro
{
    public class FastAction
    {
        private LinkedList<Action> delegates = new LinkedList<Action>();
        /// <summary>
        /// Every key here has exactly one node in delegates; Remove relies on this to unlink the
        /// right node directly.
        /// </summary>
        private Dictionary<Action, LinkedListNode<Action>> lookup = new Dictionary<Action, LinkedListNode<Action>>();

        public void Add(Action rhs)
        {
            // Delegates compare equal when they share a method and target, so adding the same
            // handler twice leaves one entry and Call still runs it once; a null rhs throws from
            // the dictionary.
            if (lookup.ContainsKey(rhs))
            {
                return;
            }
            // AddLast returns the new node, which is stored so Remove can find it later.
            lookup[rhs] = delegates.AddLast(rhs);
        }

        public void Remove(Action rhs)
        {
            LinkedListNode<Action> node;
            // Removing a callback that was never added, or was already removed, does nothing.
            if (lookup.TryGetValue(rhs, out node))
            {
                lookup.Remove(rhs);
                delegates.Remove(node);
            }
        }

        public void Call()
        {
            // Next is read only after each callback returns, so a callback appended with Add
            // during Call is reached in the same pass; an empty list calls nothing.
            for (LinkedListNode<Action> current = delegates.First; current != null; current = current.Next)
            {
                current.Value();
            }
        }
    }
    public class FastAction<A>
    {
        private LinkedList<Action<A>> delegates = new LinkedList<Action<A>>();
        private Dictionary<Action<A>, LinkedListNode<Action<A>>> lookup = new Dictionary<Action<A>, LinkedListNode<Action<A>>>();

        public void Add(Action<A> rhs)
        {
            if (lookup.ContainsKey(rhs))
            {
                return;
            }
            lookup[rhs] = delegates.AddLast(rhs);
        }

        public void Remove(Action<A> rhs)
        {
            LinkedListNode<Action<A>> node;
            if (lookup.TryGetValue(rhs, out node))
            {
                lookup.Remove(rhs);
                delegates.Remove(node);
            }
        }

        /// <summary>
        /// Passes the same a to every callback, in the order they were added.
        /// </summary>
        public void Call(A a)
        {
            for (LinkedListNode<Action<A>> current = delegates.First; current != null; current = current.Next)
            {
                current.Value(a);
            }
        }
    }

    public class FastAction<A, B>
    {
        private LinkedList<Action<A, B>> delegates = new LinkedList<Action<A, B>>();
        private Dictionary<Action<A, B>, LinkedListNode<Action<A, B>>> lookup = new Dictionary<Action<A, B>, LinkedListNode<Action<A, B>>>();

        public void Add(Action<A, B> rhs)
        {
            if (lookup.ContainsKey(rhs))
            {
                return;
            }
            lookup[rhs] = delegates.AddLast(rhs);
        }

        public void Remove(Action<A, B> rhs)
        {
            LinkedListNode<Action<A, B>> node;
            if (lookup.TryGetValue(rhs, out node))
            {
                lookup.Remove(rhs);
                delegates.Remove(node);
            }
        }

        /// <summary>
        /// Same walk as the other arities, handing a and b unchanged to each callback.
        /// </summary>
        public void Call(A a, B b)
        {
            for (LinkedListNode<Action<A, B>> current = delegates.First; current != null; current = current.Next)
            {
                current.Value(a, b);
            }
        }
    }
    
    public class FastAction<A, B, C>
    {
        private LinkedList<Action<A, B, C>> delegates = new LinkedList<Action<A, B, C>>();
        private Dictionary<Action<A, B, C>, LinkedListNode<Action<A, B, C>>> lookup = new Dictionary<Action<A, B, C>, LinkedListNode<Action<A, B, C>>>();

        public void Add(Action<A, B, C> rhs)
        {
            if (lookup.ContainsKey(rhs))
            {
                return;
            }
            lookup[rhs] = delegates.AddLast(rhs);
        }

        public void Remove(Action<A, B, C> rhs)
        {
            LinkedListNode<Action<A, B, C>> node;
            if (lookup.TryGetValue(rhs, out node))
            {
                lookup.Remove(rhs);
                delegates.Remove(node);
            }
        }

        /// <summary>
        /// Same walk as the other arities, handing a, b and c unchanged to each callback.
        /// </summary>
        public void Call(A a, B b, C c)
        {
            for (LinkedListNode<Action<A, B, C>> current = delegates.First; current != null; current = current.Next)
            {
                current.Value(a, b, c);
            }
        }
    }
}
