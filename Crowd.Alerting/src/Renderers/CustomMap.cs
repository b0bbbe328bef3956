/*
 * Extends the Xamarin.Forms Map with pins whose BindingContext is a CustomPin, so pins are found
 * by the CustomPin Id rather than by the Pin itself. Add, add-or-update, move and remove methods
 * keep the map's Pins collection in step with CustomPin data, and add-or-update replaces a pin
 * only when PinIsDifferent reports a change. ClickOnPin and OnTap store the selected Id or tapped
 * position in public fields before raising their events, so handlers read those fields. The map
 * center comes from a delegate assigned from outside, with (0,0) as fallback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Specialized;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace Crowd.Alerting.Renderers
{
    public class CustomMap : Map
    {
        /// <summary>
        /// Holds the Id given to the latest ClickOnPin; ClickedCustom handlers read it here.
        /// </summary>
        public string SelectedIDPin = "";

        public event EventHandler<TapEventArgs> Tap;

        public event VoidEventHandler ClickedCustom;

        public event EventHandler TapPosition;

        /// <summary>
        /// Set by OnTap just before TapPosition fires; TapPosition passes EventArgs.Empty, so its
        /// handlers read the coordinate from this field.
        /// </summary>
        public Position TappedPosition;

        public event NotifyCollectionChangedEventHandler ReloadCollectionPin;

        /// <summary>
        /// While this is null, GetMapCenterLocation returns (0,0).
        /// </summary>
        public Func<Position> NativeGetMapCenterLocation { get; set; }

        public List<CustomPin> CustomPins { get; set; }

        public void ClickOnPin(string IDPin)
        {
            // Stored first so ClickedCustom handlers already see the new selection.
            this.SelectedIDPin = IDPin;
            this.ClickedCustom.Invoke();
        }

        /// <summary>
        /// Crea e Aggiunge un nuovo CustomPin alla lista dei pin visibili nella mappa
        /// </summary>
        public void AddCustomPin(CustomPin customPin)
        {
            if (customPin == null)
            {
                return;
            }

            // Keeping the CustomPin as BindingContext lets later lookups match by its Id and lets
            // PinIsDifferent compare its strings. No duplicate check is made, so adding the same
            // Id twice gives two pins.
            this.Pins.Add(new Pin()
            {
                BindingContext = customPin,
                Id = customPin.Id,
                Label = customPin.Pin.Label,
                Position = customPin.Pin.Position,
                Type = customPin.Pin.Type
            });
        }

        /// <summary>
        /// Compares reliability and image strings only when both pins carry a CustomPin, then
        /// label, address and position for any pin, returning true at the first difference. For
        /// example, the same label and position but a new image string returns true before label is
        /// checked. Type is not compared.
        /// </summary>
        private bool PinIsDifferent(Pin customPinOld, Pin customPinNew)
        {
            if ((customPinOld?.BindingContext is CustomPin))
            {
                if ((customPinNew?.BindingContext is CustomPin))
                {
                    var pinOld = (CustomPin)customPinOld.BindingContext;
                    var pinNew = (CustomPin)customPinNew.BindingContext;

                    //pinReliability property of CustomPin class
                    if (pinOld.pinReliability != pinNew.pinReliability)
                    {
                        return true;
                    }
                    //b64PinImage property of CustomPin class
                    if (pinOld.b64PinImage != pinNew.b64PinImage)
                    {
                        return true;
                    }
                }
            }
            //Label
            if (customPinOld.Label != customPinNew.Label)
            {
                return true;
            }
            //Address
            if (customPinOld.Address != customPinNew.Address)
            {
                return true;
            }
            //Position
            if (customPinOld.Position != customPinNew.Position)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Se il CustomPin è già presente nella lista dei pin visibili nella mappa lo sostituisce quando è cambiato,
        /// altrimenti lo crea e lo aggiunge alla lista
        /// </summary>
        public void AddOrUpdateCustomPin(CustomPin customPin)
        {
            if (customPin == null)
            {
                return;
            }

            // Matches on the CustomPin Id; pins whose BindingContext is not a CustomPin are
            // skipped.
            var foundPin = this.Pins.FirstOrDefault(x => x.BindingContext is CustomPin && ((CustomPin)x.BindingContext).Id == customPin.Id);

            if (foundPin != null)
            {
                var newPin = new Pin()
                {
                    BindingContext = customPin,
                    Id = customPin.Id,
                    Label = customPin.Pin.Label,
                    Position = customPin.Pin.Position,
                    Type = customPin.Pin.Type
                };

                var indexPin = this.Pins.IndexOf(foundPin);
                // Assigning by index replaces the pin in the collection; when nothing compared has
                // changed, the existing pin stays and newPin is dropped.
                if (PinIsDifferent(this.Pins[indexPin], newPin))
                    this.Pins[indexPin] = newPin;
            }
            else
            {
                // Aggiungo il pin
                this.Pins.Add(new Pin()
                {
                    BindingContext = customPin,
                    Id = customPin.Id,
                    Label = customPin.Pin.Label,
                    Position = customPin.Pin.Position,
                    Type = customPin.Pin.Type
                });
            }
        }

        /// <summary>
        /// Moves the pin matched by the old CustomPin's Id to the new CustomPin's position in
        /// place; the pin keeps its old BindingContext, and nothing is added when no pin matches.
        /// </summary>
        public void UpdateCustomPinPosition(CustomPin oldCustomPin, CustomPin newCustomPin)
        {
            if (newCustomPin == null)
            {
                return;
            }

            if (oldCustomPin != null)
            {
                var currentPin = this.Pins.FirstOrDefault(x => ((CustomPin)x.BindingContext).Id == oldCustomPin.Id);
                if (currentPin != null)
                {
                    currentPin.Position = newCustomPin.Pin.Position;
                }
            }
        }

        /// <summary>
        /// Rimuove un CustomPin dalla lista dei pin visibili nella mappa
        /// </summary>
        public void RemoveCustomPin(CustomPin customPin)
        {
            if (customPin == null)
            {
                return;
            }

            // Only the first pin with that Id is removed.
            this.Pins.Remove(this.Pins.FirstOrDefault(x => ((CustomPin)x.BindingContext).Id == customPin.Id));
        }

        /// <summary>
        /// Restituisce il CustomPin trovato alla posizione indicata
        /// </summary>
        public CustomPin GetPinAtPosition(Position pos)
        {
            if (this.Pins == null)
            {
                return null;
            }

            // Coordinates are compared with exact double equality, so pos must carry the very
            // values stored in the pin; a nearby tap does not match.
            var actualPin = this.Pins.FirstOrDefault(p => p.Position.Latitude == pos.Latitude && p.Position.Longitude == pos.Longitude);
            if (actualPin != null)
            {
                // Yields null for a matched pin whose BindingContext is not a CustomPin.
                return actualPin.BindingContext as CustomPin;
            }
            return null;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
        }

        public void OnTap(Position coordinate)
        {
            // Wraps the coordinate so the virtual overload can be overridden with full event data.
            this.OnTap(new TapEventArgs { Position = coordinate });
        }

        protected virtual void OnTap(TapEventArgs e)
        {
            // Copying the delegate to a local keeps the null check and the call on the same
            // delegate instance.
            var handler = Tap;
            if (handler != null)
            {
                handler(this, e);
            }
            // Set after Tap handlers run and before TapPosition fires.
            this.TappedPosition = e.Position;
            this.TapPosition.Invoke(this, EventArgs.Empty);
        }

        public Position GetMapCenterLocation()
        {
            if (NativeGetMapCenterLocation != null)
            {
                return NativeGetMapCenterLocation.Invoke();
            }

            // (0,0) is a valid coordinate, so callers cannot tell this fallback from a real center
            // there.
            return new Position(0, 0);
        }
    }
}
