/*
 * Keeps the app's location state in static fields and reports it to the ad service through
 * EnDnManger. GPSRefreshInterval_Start either uploads an already known longitude at once or hooks
 * a tick handler onto GPSTimer, and each tick starts a one-shot GeoCoordinateWatcher reading. A
 * known position is truncated to four decimals, stored in Longitude and Latitude, and posted to
 * "geolocation/ll". When the server answers with CF "1" and STEP "100", the coordinates are
 * reverse geocoded into Province, City and Area and posted to "geolocation/pca".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Device.Location;
using System.Globalization;
using System.Net;
using System.Xml.Linq;
using System.Windows.Threading;
using System.ComponentModel;
using Prironor.calnoNo.WindowsPhone.Tools;
using DownloadStringCompletedEventArgs = System.Net.DownloadStringCompletedEventArgs;

namespace Prironor.calnoNo.WindowsPhone.Models
{
    /// <summary>
    /// 请求数据及GPS数据提交
    /// </summary>
    [Description("请求数据及GPS数据提交")]
    public class RequestDataController
    {
        [Description("应用程序ID号")]
        public static string AppID { get; set; }

        [Description("设置GPS 启用/关闭 默认为 GPSMode.GPS_ON")]
        [DefaultValue(GPSState.GPS_ON)]
        public static GPSState GPSMode { get; set; }

        [Description("经度")]
        public static string Longitude = "";

        [Description("纬度")]
        public static string Latitude = "";

        /// <summary>
        /// Applied on every tick, so ticks after the first come fifteen minutes apart.
        /// </summary>
        [Description("GPS数据更新间隔")]
        private static TimeSpan GPSRefreshInterval = TimeSpan.FromMinutes(15);

        [Description("与Server会话的cookie 值")]
        public static string Cookies = string.Empty;

        [Description("GPS数据循环提交控制器")]
        public static DispatcherTimer GPSTimer = new DispatcherTimer();

        [Description("更新资源文件")]
        public static WebClient DownLoadTool = new WebClient();

        [Description("省信息")]
        public static string Province = "0";

        [Description("市/县 信息")]
        public static string City = "0";

        [Description("区域信息")]
        public static string Area = "0";

        [Description("经纬度数据提交启动")]
        public static void GPSRefreshInterval_Start()
        {            
            // With a longitude already stored, the current coordinates are uploaded immediately
            // and no timer handler is attached.
            if (!string.IsNullOrEmpty(Longitude))
            {
                var _RequestLonLati = new RequestDataObjects.RequestLongLat();
                string _jsonStr = JsonTools.Serialization<RequestDataObjects.RequestLongLat>(_RequestLonLati);
                EnDnManger.Entry(_jsonStr, RequestController.RequestStart, RequestLonLatiCompleted, "geolocation/ll");

                return;
            }

            // The handler variable is declared before it is assigned so the lambda can unsubscribe
            // itself when a tick throws.
            EventHandler _handler = null;
            _handler = (_o, _e) =>
            {
                try
                {
                    // Before the first tick the timer runs at the interval it already had; setting
                    // it here makes later ticks wait GPSRefreshInterval.
                    GPSTimer.Interval = GPSRefreshInterval;
                    RefreshLongLat();
                }
                catch (Exception)
                {
                    GPSTimer.Tick -= _handler;
                    GPSTimer.Stop();
                }
            };
            GPSTimer.Tick += _handler;

            // The timer starts only with GPS enabled on a real device; on the emulator the handler
            // is attached, but it does not fire unless something else starts GPSTimer.
            if (GPSMode == GPSState.GPS_ON && DeviceDataController.SDKState.Equals("dev"))
                GPSTimer.Start();
        }

        /// <summary>
        /// 定位造成偏移量
        /// </summary>
        private static void RefreshLongLat()
        {
            // The watcher is created once with high accuracy and reused; each call subscribes the
            // position handler again, and that handler unsubscribes after one event.
            if (_Watcher == null)
                _Watcher = new GeoCoordinateWatcher(GeoPositionAccuracy.High);

            _Watcher.PositionChanged += new EventHandler<GeoPositionChangedEventArgs<GeoCoordinate>>(_Watcher_PositionChanged);
            _Watcher.Start();
        }

        [Description("位置偏移回调函数")]
        private static void _Watcher_PositionChanged(object sender, GeoPositionChangedEventArgs<GeoCoordinate> e)
        {
            var _Coordinate = e.Position.Location;
            if (!_Coordinate.IsUnknown)
            {
                // Truncates toward zero to four decimals: 116.39749 becomes 1163974.9, is cast to
                // 1163974, then gives 116.3974; -73.98567 gives -73.9856.
                double _lon = (int)(_Coordinate.Longitude * 10000) / 10000.0;
                double _lati = (int)(_Coordinate.Latitude * 10000) / 10000.0;
                // Invariant culture keeps a dot as the decimal separator whatever the phone's
                // region.
                Longitude = _lon.ToString(CultureInfo.InvariantCulture);
                Latitude = _lati.ToString(CultureInfo.InvariantCulture);
                var _RequestLonLati = new RequestDataObjects.RequestLongLat();
                string _jsonStr = JsonTools.Serialization<RequestDataObjects.RequestLongLat>(_RequestLonLati);
                EnDnManger.Entry(_jsonStr, RequestController.RequestStart, RequestLonLatiCompleted, "geolocation/ll");                
            }
            // Runs whether or not the fix was known, so each tick takes one reading and the
            // watcher is stopped afterwards.
            if (_Watcher != null)
            {
                _Watcher.PositionChanged -= new EventHandler<GeoPositionChangedEventArgs<GeoCoordinate>>(_Watcher_PositionChanged);
                _Watcher.Stop();
            }
        }

        [Description("经纬度数据上传完毕")]
        private static void RequestLonLatiCompleted(object _obj)
        {
            var _data = JsonTools.DeSerialize<ResponseDataObjects.ResponseData>(_obj.ToString());
            // Only CF "1" with STEP "100" leads on to reverse geocoding; CF "1" with any other
            // STEP ends quietly, and every other CF, including null, stops GPSTimer.
            switch (_data.CF)
            {
                case "1":
                    switch (_data.STEP)
                    {
                        case "100":
                            GetLocation(Longitude, Latitude);
                            return;
                    }
                    return;
            }
            GPSTimer.Stop();
        }

        [Description("通过经纬度获取省市区数据")]
        private static void GetLocation(string _longitude, string _latitude)
        {
            var _downTool = new WebClient();
            // Latitude goes first in the query, the reverse of this method's parameter order.
            string _urlStr = string.Format(@"http://maps.google.com/maps/api/geocode/xml?latlng={0},{1}&sensor=true&language=en", _latitude, _longitude);
            var uri = new UriBuilder(_urlStr).Uri;
            _downTool.DownloadStringCompleted += new DownloadStringCompletedEventHandler(client_DownloadStringCompleted);
            if (!_downTool.IsBusy)
                _downTool.DownloadStringAsync(uri);
        }

        private static void client_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            // Failed or empty downloads are ignored without stopping the timer.
            if (e.Error == null && !string.IsNullOrEmpty(e.Result))
            {
                XElement _locationType = null;
                string _resultStr = e.Result.Replace("\0", "").Replace("\n", "");
                XElement _location;
                try
                {
                    var _xDoc = XDocument.Parse(_resultStr);
                    var _root = _xDoc.Root;
                    var _results = _root.Elements("result");
                    // Prefers the third result when its first type element is "sublocality";
                    // otherwise it uses the first result anywhere with that first type.
                    _location = _results.ElementAtOrDefault(2);
                    if (_location != null && _location.Elements("type").First().Value.Equals("sublocality"))
                        _locationType = _location;
                    if (_locationType == null)
                    {
                        var query = from result in _root.Elements("result")
                                    where result.Elements("type").First().Value.Equals("sublocality")
                                    select result;
                        if (query.Any())
                            _locationType = query.First();
                    }

                    // Address components are taken by position: index 0 for Area, 1 for City and 2
                    // for Province. A null _locationType, too few components or any parse error
                    // lands in the catch, and nothing is uploaded.
                    var _address_components = _locationType.Elements("address_component");
                    Province = _address_components.ElementAt(2).Element("long_name").Value;
                    City = _address_components.ElementAt(1).Element("long_name").Value;
                    Area = _address_components.ElementAt(0).Element("long_name").Value;
                }
                catch (Exception)
                {
                    return;
                }

                // RequestLocation copies Province, City and Area in its constructor, so it must be
                // built after they are assigned.
                RequestDataObjects.RequestLocation _RequestLocat = new RequestDataObjects.RequestLocation();
                string _jsonStr = JsonTools.Serialization<RequestDataObjects.RequestLocation>(_RequestLocat);
                EnDnManger.Entry(_jsonStr, RequestController.RequestStart, RequestLocationCompleted, "geolocation/pca");
            }
        }

        [Description("上传省市区数据完成")]
        private static void RequestLocationCompleted(object _obj)
        {
            var _data = JsonTools.DeSerialize<ResponseDataObjects.ResponseData>(_obj.ToString());
            // CF "1" ends quietly; any other value stops GPSTimer.
            switch (_data.CF)
            {
                case "1":
                    return;
            }
            GPSTimer.Stop();
        }

        /// <summary>
        /// 定位系统对象
        /// </summary>
        private static GeoCoordinateWatcher _Watcher = null;
    }
}
