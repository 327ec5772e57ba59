/*
 * Holds a fixed number of recent items: each Add shifts every entry one slot toward the end, drops
 * the last one, and stores the new item at index 0.
 */
namespace Extensions
{
	public class CircularBuffer<T>
	{
		public T[] buffer;

		public CircularBuffer(int size)
		{
			buffer = new T[size];
		}

		public void Add(T item)
		{
			for (int i = buffer.Length - 1; i >= 1; --i)
			{
				buffer[i] = buffer[i - 1];
			}
			buffer[0] = item;
		}

		public bool Contains(T item)
		{
			return ToolBox.ArrayContains(buffer, item);
		}
	}
}
