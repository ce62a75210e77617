/*
 * Lets the user choose one of three fixed oil presets for an FO5xx sensor and write its
 * parameters. At construction the presets are built, then the sensor's current oil parameters are
 * read and compared exactly with each preset to select one; with no match, the Custom entry is
 * selected. The set command sends a new OilParameter built from the selected preset's A, B and
 * Temperature.
 */
using System;
using System.Linq;
using System.Windows;
using Utilities;
using MvvmFoundation.Wpf;
using CS.FO.Modbus;
using CS.FO.Modbus.Model;
using System.Collections.ObjectModel;
using DevExpress.Xpf.Core;

namespace Sensor_Service_Software.FO5xx.ViewModel
{
    public class FoOilSelectionVM : FoBaseVM
    {
        #region private vars
        private ObservableCollection<Oil> _Oils = new ObservableCollection<Oil>();

        /// <summary>
        /// Replaced during construction by GetOilParameter, which selects a matching preset or
        /// Custom.
        /// </summary>
        private Oil _SelectedOil = new Oil();

        RelayCommand _SetOilParameterCommand;
        private bool IsSetOilParameterAble = true;
        RelayCommand _GetOilParameterCommand;
        private bool IsGetOilParameterAble = true;
        #endregion

        #region constructor
        public FoOilSelectionVM(FoModbus sensor) : base(sensor)
        {
            InitOils();
            GetOilParameter();
        }
        #endregion
        #region public 

        public ObservableCollection<Oil> Oils
        {
            get { return _Oils; }
            set
            {
                _Oils = value;
                RaisePropertyChanged("Oils");
            }
        }

        public Oil SelectedOil
        {
            get { return _SelectedOil; }
            set
            {

                _SelectedOil = value;
                RaisePropertyChanged("SelectedOil");
            }
        }

        private void InitOils()
        {
            // The floats are compared with == in GetOilParameter, so the sensor must return
            // exactly these numbers for this preset to be recognised.
            Oils.Add(new Oil
            {
                Name = eOilName.Transformer.ToDescription(),
                Parameter = new OilParameter(-1663.33f, 7.36f, 20)
            });
            Oils.Add(new Oil
            {
                Name = eOilName.Lubrication.ToDescription(),
                Parameter = new OilParameter(-979.96f, 5.85f, 20)
            });
            // Custom also carries fixed numbers. It is selected as the fallback whenever the
            // sensor's values match no preset.
            Oils.Add(new Oil
            {
                Name = eOilName.Custom.ToDescription(),
                Parameter = new OilParameter(-1600.99f, 7.99f, 21)
            });
        }


        public RelayCommand SetOilParameterCommand
        {
            get { return _SetOilParameterCommand ?? (_SetOilParameterCommand = new RelayCommand(SetOilParameter, CanSetOilParameter)); }
        }

        private bool CanSetOilParameter()
        {
            // Disables the set command while the selected name equals the literal "Custom".
            // SelectedOil must not be null here, because its Name is read directly.
            if("Custom".Equals(this.SelectedOil.Name))
            {
                IsSetOilParameterAble = false; 
            }
            else
            {
                IsSetOilParameterAble = true;
            }
            return IsSetOilParameterAble;
        }

        private void SetOilParameter()
        {
            try
            {
                // Builds a new OilParameter from the preset's three fields instead of passing the
                // preset's own Parameter object.
                _sensor.setOilParameter(new OilParameter(SelectedOil.Parameter.A, SelectedOil.Parameter.B, SelectedOil.Parameter.Temperature));
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleThemed(e);
            }
        }

        public RelayCommand GetOilParameterCommand
        {
            get { return _GetOilParameterCommand ?? (_GetOilParameterCommand = new RelayCommand(GetOilParameter, CanGetOilParameter)); }
        }
        private bool CanGetOilParameter()
        {
            return IsGetOilParameterAble;
        }

        private void GetOilParameter()
        {
            try
            {
                var oilParameter = _sensor.getOilParameter();
                // Cleared first so the null check below can tell whether any preset matched. If
                // several presets match, the last one in the list wins.
                SelectedOil = null;
                foreach (var oil in Oils)
                {
                    if (oil.Parameter.A == oilParameter.A && oil.Parameter.B == oilParameter.B && oil.Parameter.Temperature == oilParameter.Temperature)
                    {
                        SelectedOil = oil;
                    }
                }
                if(SelectedOil == null)
                {
                    // First throws if no entry carries the Custom description. The catch below
                    // then reports it, and SelectedOil stays null.
                    SelectedOil = Oils.First(x => x.Name.Equals(eOilName.Custom.ToDescription()));
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleThemed(e);
            }
        }

        #endregion

    }
}
