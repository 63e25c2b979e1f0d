// Stand-in for DOTween's Sequence (DG.Tweening): tweens, callbacks and intervals run one after another
// (Append), together (Join) or at a time (Insert). Here the whole sequence runs in one step.
using System.Collections.Generic;

namespace DG.Tweening
{
    public partial class Sequence : Tween
    {
        private partial struct Item
        {
            public float time;
            public Tween tween;
            public TweenCallback callback;
        }

        private readonly List<Item> _items = new List<Item>();
        private float _lastAppendTime;

        internal Sequence()
        {
        }

        private void Add(float time, Tween tween, TweenCallback callback)
        {
            if (tween != null)
            {
                tween.owner = this;
                DOTween.Remove(tween);
            }
            Item item = new Item { time = time, tween = tween, callback = callback };
            // Items are kept in time order (equal times in the order they were added).
            int index = _items.Count;
            while (index > 0 && _items[index - 1].time > time)
            {
                index--;
            }
            _items.Insert(index, item);
            float end = time + (tween != null ? tween.delay + tween.duration : 0f);
            if (end > duration)
            {
                duration = end;
            }
        }

        internal void AppendItem(Tween tween)
        {
            _lastAppendTime = duration;
            Add(duration, tween, null);
        }

        internal void JoinItem(Tween tween)
        {
            Add(_lastAppendTime, tween, null);
        }

        internal void InsertItem(float time, Tween tween, TweenCallback callback)
        {
            Add(time, tween, callback);
        }

        internal void AppendCallbackItem(TweenCallback callback)
        {
            Add(duration, null, callback);
        }

        internal void AppendIntervalItem(float interval)
        {
            duration += interval;
        }

        internal void PrependIntervalItem(float interval)
        {
            for (int i = 0; i < _items.Count; i++)
            {
                Item item = _items[i];
                item.time += interval;
                _items[i] = item;
            }
            _lastAppendTime += interval;
            duration += interval;
        }

        internal override void ApplyProgress(float fraction)
        {
            if (fraction <= 0f)
            {
                for (int i = _items.Count - 1; i >= 0; i--)
                {
                    if (_items[i].tween != null)
                    {
                        _items[i].tween.RewindNow();
                    }
                }
                return;
            }
            // The parts run in time order: each tween completes, each callback is called.
            foreach (Item item in _items.ToArray())
            {
                if (item.tween != null)
                {
                    item.tween.isComplete = false;
                    item.tween.CompleteNow(true);
                }
                else if (item.callback != null)
                {
                    item.callback();
                }
            }
        }

        internal override void RewindNow()
        {
            ApplyProgress(0f);
            isComplete = false;
            isPlaying = false;
            if (onRewind != null)
            {
                onRewind();
            }
        }
    }
}
