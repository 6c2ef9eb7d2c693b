/*
 * Event-argument classes that OnlinePaymentBase passes to its subscribers, one class per kind of
 * event. Each is a mutable bag of properties: the raiser fills the request side, such as Message,
 * Type, Options or Header. Every handler receives the same object, so a handler can write back
 * Value, Cancel, Back, SkipRequest or Return, and the raiser sees those writes once the invocation
 * returns. RequestDataEventArgs also raises PropertyChanged for a few of its properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;


namespace OnlinePayment
{
    /// <summary>
    /// Only Value, CheckFirstLine, CMC7Read and DocumentType go through SetProperty and raise
    /// PropertyChanged; the other auto-properties change without notification.
    /// </summary>
    public class RequestDataEventArgs : EventArgs, INotifyPropertyChanged
    {
        public RequestDataEventArgs()
        {
            // Value starts as "" rather than null; no handler can be attached yet, so the
            // notification from this assignment reaches nobody.
            this.Value = "";
        }

        public OnlinePaymentType OperationType { get; set; }
        public int Field { get; set; }
        public string Type { get; set; }
        public int? Precision { get; set; }
        public int MinLength { get; set; }
        public int MaxLength { get; set; }
        public string Message { get; set; }
        public string ClientVersion { get; set; }

        private string _Value;
        public string Value { get { return _Value; } set { SetProperty(ref _Value, value); } }
        public bool SkipRequest { get; set; }
        public bool Cancel { get; set; }
        public bool Back { get; set; }
        public string ExpressionRegexValidation { get; set; }
        public string ErrorMessageRegex { get; set; }
        public string DateFormat { get; set; }
        public bool IsPassword { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Returns false and raises nothing when the new value Equals the stored one, so setting
        /// Value to "12" twice notifies once. CallerMemberName fills propertyName with the calling
        /// property's name.
        /// </summary>
        public virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (Equals(storage, value))
            {
                return false;
            }

            storage = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private bool _CheckFirstLine;
        private bool _CMC7Read;
        private int _DocumentType;

        public bool CheckFirstLine { get { return _CheckFirstLine; } set { SetProperty(ref _CheckFirstLine, value); } }
        public bool CMC7Read { get { return _CMC7Read; } set { SetProperty(ref _CMC7Read, value); } }
        public int DocumentType { get { return _DocumentType; } set { SetProperty(ref _DocumentType, value); } }
        public string BrandCode { get; set; }
    }

    public class DisplayMenuEventArgs : EventArgs
    {
        public DisplayMenuEventArgs()
        {
            // 0 is the selection reported back unless a handler writes another value.
            this.Value = 0;
        }

        public string Header { get; set; }

        public string ClientVersion { get; set; }
        /// <summary>
        /// Options and OptionsList are two shapes of the same kind of data: int-keyed text entries.
        /// </summary>
        public Dictionary<int, string> Options { get; set; }
        public KeyValuePair<int, string>[] OptionsList { get; set; }

        public string BrandCode { get; set; }

        public string[] MyProperty { get; set; }

        public int Value { get; set; }
        public bool Cancel { get; set; }
        public bool Back { get; set; }

        public bool BackButton { get; set; }
    }

    public class DisplayMessageEventArgs : EventArgs
    {
        public DisplayMessageEventArgs()
        { }

        public MessageDestination Destination { get; set; }
        public string Message { get; set; }
        public string BottomMessage { get; set; }
        public string Title { get; set; }

        public string BrandCode { get; set; }
    }

    public class DataReceivedEventArgs : EventArgs
    {
        public DataReceivedEventArgs()
        { }

        public int Command { get; set; }
        public int FieldType { get; set; }
        public string Value { get; set; }
        public bool KeepInTrasaction { get; set; }
        public bool Cancel { get; set; }
        public bool Back { get; set; }
    }

    public class DisplayErrorEventArgs : EventArgs
    {
        public DisplayErrorEventArgs()
        { }

        public string Message { get; set; }
        public string Title { get; set; }
        public string FontName { get; set; }
        public double? FontSize { get; set; }
        public bool? FontBold { get; set; }
        public int? IdEvent { get; set; }
        public string Parameters { get; set; }
        public string Limit { get; set; }
        public MessageWindowReturn Return { get; set; }
    }

    /// <summary>
    /// Adds no members to DisplayErrorEventArgs; the separate type gives ConfirmInformation its own
    /// EventHandler&lt;T&gt; signature, distinct from DisplayError.
    /// </summary>
    public class ConfirmInfoEventArgs : DisplayErrorEventArgs
    {
        public ConfirmInfoEventArgs()
        { }
    }

    public class ActiveServerChangedEventArgs : EventArgs
    {
        public string ActiveServer { get; set; }
        public ActiveServerChangedEventArgs()
        { }
    }

    public class ShowQrCodeEventArgs : EventArgs
    {
        public string qrCode { get; set; }
        public ShowQrCodeEventArgs()
        { }
    }

    public class CancelPaymentsOnOrderEventArgs : EventArgs
    {
        public string NSU { get; set; }

        public CancelPaymentsOnOrderEventArgs()
        { }
    }

    public class WaitWindowEventArgs : EventArgs
    {
        public string Message { get; set; }
        public int? Max { get; set; }
        public int? Time { get; set; }
        public string Title { get; set; }
        public string FontName { get; set; }
        public double? FontSize { get; set; }
        public bool? FontBold { get; set; }
        public int? IdEvent { get; set; }
        public string Parameters { get; set; }
        public string Limit { get; set; }
        public bool Close { get; set; }

        public WaitWindowEventArgs()
        { }
    }

    /// <summary>
    /// OnCollectStatus logs an instance only when its JSON differs from the last one logged, so
    /// each new RemainingTime produces a log line while identical repeats do not.
    /// </summary>
    public class CollectStatusEventArgs : EventArgs
    {
        public bool Cancel { get; set; }
        public int RemainingTime { get; set; }
        public bool Timeout { get; set; }
        public CollectStatusEventArgs()
        { }
    }

    public class DialupOperatorEventArgs : EventArgs
    {
        public int Operator { get; set; }
        public DialupOperatorEventArgs()
        { }
    }
}
