/*
 * Holds a product's descriptive data (model, firmware version, family, type name, type and subtype
 * numbers, and a current range) as an object that reports its own changes. Every setter stores the
 * value first and then raises PropertyChanged with the property's name, so a listener that reads
 * the property back sees the new value. No setter compares the old and new values, so assigning
 * the same value again still raises the event. String fields start as empty strings and integer
 * fields start at zero.
 */
namespace NORMEMEX.Common.Product
{
    /// <summary>
    /// Product basic datas.
    /// </summary>
    public class BasicInfo : System.ComponentModel.INotifyPropertyChanged
    {

        string _productModel = string.Empty;
        string _firmwareVersion = string.Empty;
        string deviceFamily = string.Empty;
        string deviceTypeName = string.Empty;

    

        int deviceType;
        int _deviceSubType;
        int _minCurrent;
        int _maxCurrent;

        /// <summary>
        /// Product Model.
        /// </summary>
        public string ProductModel
        {
            set
            {
                _productModel = value;
                RaisePropertyChanged("ProductModel");
            }
            get
            {
                return _productModel;
            }
        }

        /// <summary>
        /// Firmware version
        /// </summary>
        public string FirmwareVersion
        {
            set
            {
                _firmwareVersion = value;
                RaisePropertyChanged("FirmwareVersion");
            }

            get
            {
                return _firmwareVersion;
            }
        }

        /// <summary>
        /// Device Family Name!
        /// </summary>
        public string DeviceFamily
        {
            set
            {
                deviceFamily = value;
                RaisePropertyChanged("DeviceFamily");
            }

            get
            {
                return deviceFamily;
            }
        }

        public string DeviceTypeName
        {
            set
            {
                deviceTypeName = value;
                RaisePropertyChanged("DeviceTypeName");
            }

            get
            {
                return deviceTypeName;
            }
        }

        public int DeviceType
        {
            set
            {
                deviceType = value;
                RaisePropertyChanged("DeviceType");
            }

            get
            {
                return deviceType;
            }
        }

        public int DeviceSubtype {

            set
            {
                _deviceSubType = value;
                // The name raised here is the property's spelling "DeviceSubtype", not the field's
                // "SubType", so listeners must match on that exact string.
                RaisePropertyChanged("DeviceSubtype");
            }

            get
            {
                return _deviceSubType;
            }
        }

        /// <summary>
        /// MinCurrent and MaxCurrent are stored independently, and nothing here keeps MinCurrent at
        /// or below MaxCurrent.
        /// </summary>
        public int MinCurrent
        {

            set
            {
                _minCurrent = value;
                RaisePropertyChanged("MinCurrent");
            }

            get
            {
                return _minCurrent;
            }

        }


        public int MaxCurrent
        {
            set
            {
                _maxCurrent = value;
                RaisePropertyChanged("MaxCurrent");
            }
            get
            {
                return _maxCurrent;
            }
        }

        

        /// <summary>
        /// Notify data is changed.
        /// </summary>
        /// <param name="propertyName"></param>
        public void RaisePropertyChanged(string propertyName)
        {
            // The null-conditional call does nothing when no handler is subscribed. Handlers run
            // synchronously, so they finish before the setter returns. Because the method is
            // public, outside code can raise the event with any name.
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }


        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    }
}
