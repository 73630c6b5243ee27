namespace NBSCLib
{
    /// <summary>
    /// Keeps the last n values added; [0] is the oldest of them, so it serves as a delay line of
    /// n - 1 samples.
    /// </summary>
    public class RingBuffer<T>
    {
        private T[] values;
        private int next;

        public RingBuffer(int n)
        {
            values = new T[n];
        }

        public void Add(T value)
        {
            values[next] = value;
            next = (next + 1) % values.Length;
        }

        public T this[int i] { get { return values[(next + i) % values.Length]; } }
    }
}
