/*
 * Defines the contract each terminal-specific reader fills in. Lifecycle, serial number, model
 * identification, trigger and good-read sound are abstract, so every subclass must implement them.
 * The other features are virtual, and their base versions throw NotSupportedException, so a
 * subclass overrides only what its hardware has. Supports lets a subclass report which optional
 * features it provides, which callers can check before using them.
 */
using System;
using BraroLin.Common.ActiveSync;

namespace BraroLin.Barcode
{
    public abstract class ReaderBase {
        public abstract void Initialize( ReaderType readerType );
        public abstract void Terminate();
        public abstract bool Supports( ReaderOptions option );

        #region Устанавливаемые свойства, методы и события
        #region Отслеживаемые свойства, методы и события
        public abstract string SerialNumber { get; }
        #endregion

        #region Неотслеживаемые свойства, методы и события

        /// <summary>
        /// Defaults to a single-element array holding Reader.DefaultReader, built anew on each get.
        /// </summary>
        public virtual Reader[] Readers {
            get {
                return new Reader[]{ Reader.DefaultReader };
            }
        }

        /// <summary>
        /// Both accessors throw here, so a subclass offering scan modes must override the getter
        /// and the setter together.
        /// </summary>
        public virtual ScanMode ScanMode {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }
        #endregion Неотслеживаемые свойства и методы
        #endregion Устанавливаемые свойства методы и события

        #region Определение типа модели
        /// <summary>
        /// Must decide from the running device alone whether this subclass matches it. The 9500PPC
        /// version also captures its serial number here and returns false rather than throwing.
        /// </summary>
        public abstract bool TestIfTerminalIsSupported();

        public abstract TerminalManufacturer Manufacturer {
            get;
        }

        public abstract TerminalModel Model {
            get;
        }
        #endregion

        public virtual void Vibrate( TimeSpan interval ) {
            throw new NotSupportedException();
        }

        public virtual void PlayBuzzer( uint scale, uint volume, uint milliseconds ) {
            throw new NotSupportedException();
        }

        public virtual ISymbologies Symbologies {
            get { throw new NotSupportedException(); }
        }

        public virtual TimeSpan TimeOut {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Abstract because every reader must be able to turn its hardware trigger on or off.
        /// </summary>
        public abstract void EnableTrigger( bool enable );

        public abstract GoodReadSoundMode GoodReadSound {
            get;
            set;
        }

        public virtual void SetLed( bool isOn ) {
            throw new NotSupportedException();
        }

        public virtual void SetBacklight( bool isOn ) {
            throw new NotSupportedException();
        }

        public virtual void LoadConfig( string configFileName ) {
            throw new NotSupportedException();
        }

        public virtual string AlternateSerialNumber {
            get {
                throw new NotSupportedException();
            }
        }

        public virtual TimeSpan SameBarcodeTimeout {
            get {
                throw new NotSupportedException();
            }
            set {
                throw new NotSupportedException();
            }
        }

        public virtual bool AccelerometerPresent {
            get {
                throw new NotSupportedException();
            }
        }
    }
}
