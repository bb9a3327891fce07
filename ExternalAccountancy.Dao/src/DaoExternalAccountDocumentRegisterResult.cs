using System;

namespace ExternalAccountancy.Dao
{
    /// <summary>
    /// Wynik rejestracji dokumentu w dzienniku sprzedaży.
    /// </summary>
    public class DaoExternalAccountDocumentRegisterResult
    {
        /// <summary>
        /// -1 means no account document id has been assigned yet; check for it before using the id
        /// as a key.
        /// </summary>
        private int accountDocumentId = -1;
        private string accountDocumentNumber;
        private string sourceDocumentNumber;
        private bool alreadyRegistered;
        /// <summary>
        /// Set when registration fails; the other fields may then hold only partial values.
        /// </summary>
        private Exception error;

        /// <summary>
        /// ID dokumentu w bazie.
        /// </summary>
        public int AccountDocumentId
        {
            get { return accountDocumentId; }
            set { accountDocumentId = value; }
        }

        /// <summary>
        /// Numer wewnętrzny dokumentu.
        /// </summary>
        public string AccountDocumentNumber
        {
            get { return accountDocumentNumber; }
            set { accountDocumentNumber = value; }
        }

        /// <summary>
        /// Numer dokumentu źródłowego.
        /// </summary>
        public string SourceDocumentNumber
        {
            get { return sourceDocumentNumber; }
            set { sourceDocumentNumber = value; }
        }

        /// <summary>
        /// Czy dokument już istniał w bazie i nie został nadpisany.
        /// </summary>
        public bool AlreadyRegistered
        {
            get { return alreadyRegistered; }
            set { alreadyRegistered = value; }
        }

        /// <summary>
        /// Wyjątek jeśli wystąpił w trakcie rejestracji.
        /// </summary>
        public Exception Error
        {
            get { return error; }
            set { error = value; }
        }

        /// <summary>
        /// Opis kontrahenta dodanego podczas rejestracji, null gdy nie dodano.
        /// </summary>
        public string NewCustomer { get; set; }
    }
}
