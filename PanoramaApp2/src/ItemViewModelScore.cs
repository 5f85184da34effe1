/*
 * Holds one row of six string values for data binding and announces each change through
 * INotifyPropertyChanged. Every setter compares the new value with the stored one, stores it, and
 * then calls NotifyPropertyChanged with the property's own name, so a bound view refreshes just
 * that field. Nothing is parsed or checked, so ranks and counts are whatever text the caller
 * assigns.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.ComponentModel;
namespace PanoramaApp2
{
    public class ItemViewModelScore : INotifyPropertyChanged
    {
        private string _lineRank;
        public string LineRank
        {
            get
            {
                return _lineRank;
            }
            set
            {
                // String != compares by value, so assigning equal text, or null over null, raises
                // no event; the same rule holds in every setter below.
                if (value != _lineRank)
                {
                    _lineRank = value;
                    // The string passed must match the property name exactly, or bound controls
                    // won't update; renaming a property means changing this literal too.
                    NotifyPropertyChanged("LineRank");
                }
            }
        }

        private string _lineGuojia;
        public string LineGuojia
        {
            get
            {
                return _lineGuojia;
            }
            set
            {
                if (value != _lineGuojia)
                {
                    _lineGuojia = value;
                    NotifyPropertyChanged("LineGuojia");
                }
            }
        }

        private string _lineGold;
        public string LineGold
        {
            get
            {
                return _lineGold;
            }
            set
            {
                if (value != _lineGold)
                {
                    _lineGold = value;
                    NotifyPropertyChanged("LineGold");
                }
            }
        }

        private string _lineSilver;
        public string LineSilver
        {
            get
            {
                return _lineSilver;
            }
            set
            {
                if (value != _lineSilver)
                {
                    _lineSilver = value;
                    NotifyPropertyChanged("LineSilver");
                }
            }
        }

        private string _lineCopper;
        public string LineCopper
        {
            get
            {
                return _lineCopper;
            }
            set
            {
                if (value != _lineCopper)
                {
                    _lineCopper = value;
                    NotifyPropertyChanged("LineCopper");
                }
            }
        }

        private string _lineTotal;
        public string LineTotal
        {
            get
            {
                return _lineTotal;
            }
            set
            {
                if (value != _lineTotal)
                {
                    _lineTotal = value;
                    NotifyPropertyChanged("LineTotal");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Copying the delegate into a local first means a subscriber removed between the null
        /// check and the call cannot cause a null invocation.
        /// </summary>
        private void NotifyPropertyChanged(String propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
