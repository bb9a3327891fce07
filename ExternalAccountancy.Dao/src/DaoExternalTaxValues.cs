/*
 * Holds one VAT-rate line of an external document: the rate, its id and label, a group, and net,
 * VAT and gross amounts both in the document currency and in PLN. An instance is either filled
 * from an XML node's attributes or created empty and set through its properties. Clone gives an
 * independent copy.
 */
using System.ComponentModel;
using System.Xml;

namespace ExternalAccountancy.Dao
{
    /// <summary>
    /// Inherits the attribute readers that the XML constructor uses from DaoExternalBaseDocument.
    /// </summary>
    public class DaoExternalTaxValues : DaoExternalBaseDocument
    {
        private int taxId;
        private decimal taxRate;
        private string taxRateName;
        private string group;
        /// <summary>
        /// The *Currency fields hold amounts in the document's own currency and the *Pln fields
        /// hold the same amounts in PLN. The setters do not check that netto plus VAT equals
        /// brutto.
        /// </summary>
        private decimal amountNettoCurrency;
        private decimal amountVatCurrency;
        private decimal amountBruttoCurrency;
        private decimal amountNettoPln;
        private decimal amountVatPln;
        private decimal amountBruttoPln;

        /// <summary>
        /// Browsable(false) keeps the internal rate id out of property grids and similar designers
        /// that read component attributes. The DisplayName attributes below give the captions shown
        /// for the other properties.
        /// </summary>
        [Browsable(false)]
        public int TaxId
        {
            get { return taxId; }
            set { taxId = value; }
        }

        [System.ComponentModel.DisplayName("Stawka VAT")]
        public decimal TaxRate
        {
            get { return taxRate; }
            set { taxRate = value; }
        }

        [System.ComponentModel.DisplayName("Nazwa stawki VAT")]
        public string TaxRateName
        {
            get { return taxRateName; }
            set { taxRateName = value; }
        }

        [System.ComponentModel.DisplayName("Grupa")]
        public string Group
        {
            get { return group; }
            set { group = value; }
        }

        [System.ComponentModel.DisplayName("Wartość netto")]
        public decimal AmountNettoCurrency
        {
            get { return amountNettoCurrency; }
            set { amountNettoCurrency = value; }
        }

        [System.ComponentModel.DisplayName("Wartość VAT")]
        public decimal AmountVatCurrency
        {
            get { return amountVatCurrency; }
            set { amountVatCurrency = value; }
        }

        [System.ComponentModel.DisplayName("Wartość brutto")]
        public decimal AmountBruttoCurrency
        {
            get { return amountBruttoCurrency; }
            set { amountBruttoCurrency = value; }
        }

        [System.ComponentModel.DisplayName("Wartość netto PLN")]
        public decimal AmountNettoPln
        {
            get { return amountNettoPln; }
            set { amountNettoPln = value; }
        }

        [System.ComponentModel.DisplayName("Wartość VAT PLN")]
        public decimal AmountVatPln
        {
            get { return amountVatPln; }
            set { amountVatPln = value; }
        }

        [System.ComponentModel.DisplayName("Wartość brutto PLN")]
        public decimal AmountBruttoPln
        {
            get { return amountBruttoPln; }
            set { amountBruttoPln = value; }
        }


        public DaoExternalTaxValues()
        {
        }

        /// <summary>
        /// Copies only the ten properties declared in this class into a new instance. Strings are
        /// immutable, so changing the copy never alters this object.
        /// </summary>
        public DaoExternalTaxValues Clone()
        {
            var t = new DaoExternalTaxValues();
            t.TaxId = this.TaxId;
            t.TaxRate = this.TaxRate;
            t.TaxRateName = this.TaxRateName;
            t.Group = this.Group;
            t.AmountBruttoCurrency = this.AmountBruttoCurrency;
            t.AmountBruttoPln = this.AmountBruttoPln;
            t.AmountNettoCurrency = this.AmountNettoCurrency;
            t.AmountNettoPln = this.AmountNettoPln;
            t.AmountVatCurrency = this.AmountVatCurrency;
            t.AmountVatPln = this.AmountVatPln;

            return t;
        }

        /// <summary>
        /// Reads eight values from the node's attributes through the base helpers. TaxRateName and
        /// Group are not read here and stay null until they are set.
        /// </summary>
        public DaoExternalTaxValues(XmlNode node)
        {
            this.TaxId = GetAttibuteAsInt(node, "ID_STAWKI_VAT");
            this.TaxRate = GetAttibuteAsDecimal(node, "STAWKA_VAT");
            this.AmountNettoCurrency = GetAttibuteAsDecimal(node, "WARTOSC_NETTO");
            this.AmountVatCurrency = GetAttibuteAsDecimal(node, "KWOTA_VAT");
            this.AmountBruttoCurrency = GetAttibuteAsDecimal(node, "WARTOSC_BRUTTO");
            // The *_PLN attributes fill the PLN amounts, and the attributes without that suffix
            // fill the currency amounts above.
            this.AmountNettoPln = GetAttibuteAsDecimal(node, "WARTOSC_NETTO_PLN");
            this.AmountVatPln = GetAttibuteAsDecimal(node, "KWOTA_VAT_PLN");
            this.AmountBruttoPln = GetAttibuteAsDecimal(node, "WARTOSC_BRUTTO_PLN");

        }
    }
}
