/*
 * Fixed-capacity ring buffer of 4000 slots: Push writes at the head and Pop reads from the tail,
 * both wrapping modulo the capacity.
 */
using System;

namespace FENROBEX.Telbetec.Gateway.DataStructures
{
    public class CircularArray<T>
    {
        private const uint BUFF_SIZE = 4000;
        private readonly T[] _buffer;
        private uint _head;
        private uint _tail;

        public CircularArray()
        {
            _buffer = new T[BUFF_SIZE];
            _head = 0;
            _tail = 0;
            Count = 0;
           
        }

        public int Count { get; private set; }

        public long StartTime { get; set; }

        
        public void Push(T value)
        {
            if (value == null) throw new ArgumentNullException("value");

            var nextHead = (_head + 1) % BUFF_SIZE;
            // When the buffer is full, the tail advances so the oldest item is lost; after 4001
            // pushes, Pop returns the second item pushed.
            if (Count == BUFF_SIZE) { _tail = (_tail + 1) % BUFF_SIZE; } //Overwrite is enabled
            else { Count++; }

            _buffer[_head] = value;
            _head = nextHead;
        }

        public bool Pop(out T value)
        { 
            var currentTail = _tail;
            value = default(T);

            // On an empty buffer this returns false and leaves value at default(T).
            if (Count == 0) return false; //Empty buffer

            value = _buffer[currentTail];
            _tail = (currentTail + 1) % BUFF_SIZE;
            Count--;
            return true;
        }
    }
}
