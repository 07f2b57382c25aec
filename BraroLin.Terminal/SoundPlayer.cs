using System;
using System.IO;

namespace BraroLin.Barcode
{
    /// <summary>
    /// Проигрывает звук в формате WAV, заданный массивом байт (например, Sounds.GoodRead).
    /// </summary>
    internal sealed class SoundPlayer : IDisposable
    {
        private MemoryStream _stream;
        private System.Media.SoundPlayer _player;

        public SoundPlayer(byte[] sound)
        {
            if (sound == null)
                throw new ArgumentNullException("sound");
            // The stream is read-only over the caller's array. It lives as long as the player and
            // is disposed after it.
            _stream = new MemoryStream(sound, false);
            _player = new System.Media.SoundPlayer(_stream);
            _player.Load();
        }

        /// <summary>
        /// Проигрывает звук асинхронно.
        /// </summary>
        public void Play()
        {
            // Rewinding before each play makes repeated calls start from the beginning of the
            // data.
            _stream.Position = 0;
            _player.Play();
        }

        /// <summary>
        /// Both fields are set to null, so a second Dispose does nothing.
        /// </summary>
        public void Dispose()
        {
            if (_player != null)
            {
                _player.Dispose();
                _player = null;
            }
            if (_stream != null)
            {
                _stream.Dispose();
                _stream = null;
            }
        }
    }
}
