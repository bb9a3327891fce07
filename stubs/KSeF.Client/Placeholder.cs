namespace KSeF.Client { }
