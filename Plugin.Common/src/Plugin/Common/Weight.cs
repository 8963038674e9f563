/*
 * Holds a weighing value as the device sends it: the number, its unit, a power-of-ten exponent and
 * the status bytes that travel with it. The exponent counts as signed, so 256 minus n means n
 * decimal places. Update brings the derived parts in line with Value and Unit: optionally the
 * exponent, the sign bit in Bits, and ValueKg, the value in kilograms. Nothing recomputes ValueKg
 * by itself, so Update must follow any change to Value or Unit. ValueKg is left out of XML
 * serialization, so after loading it is 0 until Update runs.
 */
using System;
using System.Xml.Serialization;

namespace Plugin.Common
{
    /// <summary>
    /// Class for a Weight Object with Unit, Exponent
    /// </summary>
    [Serializable]
    public class Weight
    {
        private double _value;
        private WeightUnit _unit;

        public double Value
        {
            get { return _value; }
            set { _value = value; }
        }
        public WeightUnit Unit
        {
            get { return _unit; }
            set { _unit = value; }
        }

        private int _exponent;
        public int Exponent
        {
            get { return _exponent; }
            set { _exponent = value; }
        }
        private byte _type;
        public byte Type
        {
            get { return _type; }
            set { _type = value; }
        }
        private byte _bits;
        public byte Bits
        {
            get { return _bits; }
            set { _bits = value; }
        }
        private byte _range;
        public byte Range
        {
            get { return _range; }
            set { _range = value; }
        }
        private byte _errorPrec;
        public byte ErrorPrecision
        {
            get { return _errorPrec; }
            set { _errorPrec = value; }
        }
        private byte _dummy;
        public byte Dummy
        {
            get { return _dummy; }
            set { _dummy = value; }
        }
        private byte _wpId;
        public byte WpId
        {
            get { return _wpId; }
            set { _wpId = value; }
        }
        private double _valueKg;
        [XmlIgnore]
        public double ValueKg
        {
            get { return _valueKg; }
            set { _valueKg = value; }
        }


        public Weight()
        {
            this.Unit = WeightUnit.KG;
            this.Value = 0;
            this.ValueKg = 0;
            // 0x08 is the same bit Update sets when inputVal is true; bit 0x01 holds the sign.
            this.Bits = 0x08;
            // 255 is the byte form of exponent -1 (256 - 1), one decimal place; it is set through
            // the field rather than the property.
            this._exponent = 255;
            this.Range = 0;
            this.ErrorPrecision = 0;
            this.WpId = 0;
            this.Dummy = 0;
            this.Type = 0x0A;

        }

        /// <summary>
        /// This is for internal usage
        /// </summary>
        /// <param name="updateExpo"></param>
        /// <param name="inputVal"></param>
        public void Update(bool updateExpo = false, bool inputVal = false)
        {

            if (updateExpo)
            {
                // try to fit the value in a proper exponent to display correctly on the WP
                int expo = 0;
                decimal dec = Convert.ToDecimal(this.Value);
                // Multiplies by growing powers of ten until no fraction is left; e.g. 12.345 stops
                // at expo 3.
                while ((dec * (decimal)Math.Pow(10, expo)) != (Math.Round(dec * (decimal)Math.Pow(10, expo))))
                {
                    expo++;
                }
                // Stored as 256 minus the decimal count: 12.345 gives 253, two decimals give 254,
                // and a whole number gives 256.
                this.Exponent = (expo) * -1 + 256;
            }

            if (inputVal)
            {
                // Only sets bit 0x08; a true inputVal never clears it, and the other bits are
                // kept.
                this.Bits |= 0x08;
            }

            // Bit 0x01 is rewritten on every call: set for a negative Value, cleared otherwise.
            if (this.Value < 0)
            {
                this.Bits |= 0x01;
            }
            else
            {
                this.Bits &= 0xFE;
            }

            // Units without a mass, such as volume, count or percent, give ValueKg 0, and so does
            // any unit not listed.
            switch (Unit)
            {
                case WeightUnit.NONE:
                case WeightUnit.L:
                case WeightUnit.S:
                case WeightUnit.PCS:
                case WeightUnit.CT:
                case WeightUnit.ML:
                case WeightUnit.U5:
                case WeightUnit.U6:
                case WeightUnit.PERCENT:
                    {
                        ValueKg = 0;
                        break;
                    }
                case WeightUnit.MG:
                    {
                        // e.g. 2500 MG gives 0.0025 kg.
                        ValueKg = Value / (1000 * 1000);
                        break;
                    }
                case WeightUnit.G:
                    {
                        ValueKg = Value / (1000);
                        break;
                    }
                case WeightUnit.KG:
                    {
                        ValueKg = Value;
                        break;
                    }
                case WeightUnit.T:
                    {
                        ValueKg = Value * 1000;
                        break;
                    }
                case WeightUnit.LB:
                    {
                        // e.g. 10 LB gives about 4.536 kg.
                        ValueKg = Value / 2.20462262184878;
                        break;
                    }
                case WeightUnit.OZ:
                    {
                        ValueKg = Value / 35.2739619495804;
                        break;
                    }
                default:
                    {
                        ValueKg = 0;
                        break;
                    }
            }

        }
    }
}
