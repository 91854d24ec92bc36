/*
 * Holds the XML text of commands for a device as public string constants, grouped into regions.
 * The first regions hold complete messages with fixed contents, such as output number 1, a 1000
 * timer value and a fixed date in SetDatetime. The last region holds service-call messages that
 * all use the Name Core.SERVICECALL and carry `{0}` in an Alias element, plus one READ, EXEC,
 * WRITE or TEST element inside COMMAND. VNCStart also uses `{0}`, for its PSW value. These texts
 * match composite formatting such as string.Format, so any literal brace added later must be
 * written doubled.
 */
namespace MeldeRel
{
    /// <summary>
    /// Every member is a const, so C# copies each value into the code of any assembly that uses it
    /// at compile time; after changing a value, rebuild those assemblies or they keep the old text.
    /// Line endings and indentation differ between constants (CRLF, tabs or spaces, and some
    /// single-line texts), and only BSPInfo begins with the U+FEFF byte order mark character. Keep
    /// these exact characters when editing a constant, because the text is used as it stands.
    /// </summary>
    public static class DeviceCommands
    {
        #region ESEMPI DI COMANDI WORKWEIGH
        //ESEMPI DI COMANDI WORKWEIGH
        //accensione retroilluminazione
        public const string backlighton = "<Command><Name>Core.Backlight</Name><Data><Status Value=\"ON\"/></Data></Command>";

        //ritorna il BSP  - Board Support Package
        public const string BSPInfo = "\uFEFF<Command>\r\n" +
                                               "  <Name>Core.BSPInfo</Name>\r\n" +
                                               "</Command>";

        //evento registrazioni MainTermInputEdge 
        public const string EventRegistration = "<EventRegistration>\r\n" +
                                                "  <Name>CbIOManager.InputEdge</Name>\r\n" +
                                                "  <Port>6001</Port>\r\n" +
                                                "</EventRegistration>";

        //evento di cancellazione MainTermInputEdge
        public const string EventUnregistration = "<EventUnregistration>\r\n" +
                                                "  <Name>CbIOManager.InputEdge</Name>\r\n" +
                                                "  <Port>6001</Port>\r\n" +
                                                 "</EventUnregistration>";

        //ritorna l alias del dispositivo
        public const string GetAlias = "<Command>\r\n" +
                                        "  <Name>Core.GetAlias</Name>\r\n" +
                                        "  <Data />\r\n" +
                                        "</Command>";

        //ritorna data e ora corrente  
        public const string GetDatetime = "<Command>\r\n" +
                                            "\t<Name>Core.GetDatetime</Name>\r\n" +
                                            "  <Data />\r\n" +
                                           "</Command>";

        //ritorna tutti gli ingressi
        public const string GetInputList = "<Command>\r\n" +
                                             "  <Name>CbIOManager.GetInputList</Name>\r\n" +
                                              "  <Data/>\r\n" +
                                            "</Command>";

        //ritorna lo stato di tutti gli ingressi
        public const string GetInputListStatus = "<Command>\r\n" +
                                                    "\t<Name>CbIOManager.GetInputListStatus</Name>\r\n" +
                                                    "\t<Data />\r\n" +
                                                  "</Command>";

        //ritorna lo stato dell ingresso passato col data
        public const string GetInputStatus = "<Command>\r\n" +
                                                    "<Name>CbIOManager.GetInput</Name>\r\n" +
                                                    "<Data >\r\n" +
                                                     "<In>1</In>\r\n" +
                                                     "</Data>\r\n" +
                                                     "</Command>";

        //ritorna gli strumenti legali che sono stati inseriti
        public const string GetLegalInstrument = "<Command>\r\n" +
                                       "  <Name>Core.GetLegalInstrument</Name>\r\n" +
                                       "  <Data />\r\n" +
                                        "</Command>";

        //ritorna tutte le uscite
        public const string GetOutputList = "<Command>\r\n" +
                                            "  <Name>CbIOManager.GetOutputList</Name>\r\n" +
                                            "  <Data />\r\n" +
                                            "</Command>";

        //ritorna lo stato di tutte le uscite
        public const string GetOutputListStatus = "<Command>\r\n" +
                                                     "\t<Name>CbIOManager.GetOutputListStatus</Name>\r\n" +
                                                     "\t<Data />\r\n" +
                                                    "</Command>";

        //ritorna il tipo di sigillo PER IL TRASPORTO 
        public const string GetSealingType = "<Command>\r\n" +
                                            "  <Name>Core.Sealing</Name>\r\n" +
                                            "  <Data />\r\n" +
                                            "</Command>";

        //ritorna il numero di serie del dispositivo
        public const string GetSN = "<Command>\r\n" +
                                    "  <Name>Bilancia.GetSN</Name>\r\n" +
                                    "</Command>";

        //apre il setup
        public const string OpenSetup = "<Command><Name>Core.OpenSetup</Name><Data /></Command>";

        //resetta l'uscita 
        public const string ResetOutput = "<Command>\r\n" +
                                                    "  <Name>CbIOManager.ResetOutput</Name>\r\n" +
                                                    "  <Data>\r\n" +
                                                    "    <Out>1</Out>\r\n" +
                                                    "  </Data>\r\n" +
                                                    "</Command>";

        //setta l'uscita passata col data
        public const string SetOutput = "<Command>\r\n" +
                                                    "  <Name>CbIOManager.SetOutput</Name>\r\n" +
                                                    "  <Data>\r\n" +
                                                    "    <Out>1</Out>\r\n" +
                                                    "  </Data>\r\n" +
                                                    "</Command>";


        //setta il timer dell uscita
        public const string SetOutput_Timer = "<Command>\r\n" +
                                                    "  <Name>CbIOManager.SetOutputTimer</Name>\r\n" +
                                                    "  <Data>\r\n" +
                                                    "    <Out>1</Out>\r\n" +
                                                     "   <Time>1000</Time> \r\n" +
                                                    "  </Data>\r\n" +
                                                    "</Command>";


        //riavvio dispositivo
        public const string RestartDevice = "<Command><Name>Core.Restart</Name><Data /></Command>";

        //chiude il setup
        public const string OpenSetupEnd = "<Command><Name>Core.OpenSetupEnd</Name><Data /></Command>";

        //Esempio comando di setup
        public const string SetDatetime = "<Command>\r\n" +
                                            "\t<Name>Core.SetDatetime</Name>\r\n" +
                                            "\t<Data>\r\n" +
                                            "\t\t<Year Value= \"2011\"/>\r\n" +
                                            "\t\t<Month Value= \"10\"/>\r\n" +
                                            "\t\t<Day Value= \"28\"/>\r\n" +
                                            "\t\t<Hour Value= \"11\"/>\r\n" +
                                            "\t\t<Minute Value= \"57\"/>\r\n" +
                                            "\t\t<Second Value= \"40\"/>\r\n" +
                                            "\t</Data>\r\n" +
                                              "</Command>";
        #endregion






        #region  ESEMPI 1 
        //ESEMPI 1
        //comando che fa partire VNC
        public const string VNCStart = "<Command>\r\n" +
                                            "  <Name>Core.VNCStart</Name>\r\n" +
                                            "  <Data>\r\n" +
                                            "    <PSW Value=\"{0}\" />\r\n" +
                                             "  </Data>\r\n" +
                                            "</Command>";

        //comando che ferma VNC
        public const string VNCStop = "<Command>\r\n\r\n" +
                                            "  <Name>Core.VNCStop</Name>\r\n\r\n" +
                                            "    <Data />\r\n\r\n" +
                                            "</Command>";

        //ritorna la versione software
        public const string SoftwareRelease = "<Command><Name>Core.SoftwareRelease</Name></Command>";
        #endregion



        #region ESEMPI 2 SERVICE CALL

        //il cmq start command deve avere la struttura in data con alias che è il nome della service call e poi il comando EXEC
        //il cmd start , il comando completo deve avere come Name il nome del servizio chiamato e in data l'alias la prefisso dalla virgola é servicecall , il comando è EXEC/WRITE/READ  e lo faccio seguire dal comando Name

        //autotara
        public const string Autotare = "<Command>\r\n" +
                                              "  <Name>Core.SERVICECALL</Name>\r\n" +
                                              "  <Data>\r\n" +
                                              "    <Alias>{0}</Alias>\r\n" +
                                              "    <COMMAND>\r\n" +
                                              "      <EXEC Name=\"AUTOTARE SET\" />\r\n" +
                                              "    </COMMAND>\r\n" +
                                              "  </Data>\r\n" +
                                              "</Command>";

        //ritorna informazioni della cella 1 
        public const string CELL1 = "<Command>\r\n" +
                                              "  <Name>Core.SERVICECALL</Name>\r\n" +
                                              "  <Data>\r\n" +
                                              "    <Alias>{0}</Alias>\r\n" +
                                              "    <COMMAND>\r\n" +
                                              "      <READ Name=\"CELL 1 DIAG\" />\r\n" +
                                              "    </COMMAND>\r\n" +
                                              "  </Data>\r\n" +
                                              "</Command>";

        //cancella la tara
        public const string ClearTare = "<Command>\r\n" +
                                              "  <Name>Core.SERVICECALL</Name>\r\n" +
                                              "  <Data>\r\n" +
                                              "    <Alias>{0}</Alias>\r\n" +
                                              "    <COMMAND>\r\n" +
                                              "      <EXEC Name=\"TARE CLEAR\" />\r\n" +
                                              "    </COMMAND>\r\n" +
                                              "  </Data>\r\n" +
                                              "</Command>";

        //ritorna il firmware
        public const string Firmware = "<Command>\r\n" +
                                              "  <Name>Core.SERVICECALL</Name>\r\n" +
                                              "  <Data>\r\n" +
                                              "    <Alias>{0}</Alias>\r\n" +
                                              "    <COMMAND>\r\n" +
                                              "      <READ Name=\"FIRMWARE RELEASE\" />\r\n" +
                                              "    </COMMAND>\r\n" +
                                              "  </Data>\r\n" +
                                              "</Command>";

        //ritorna il peso lordo
        public const string GetGross = "<Command>\r\n" +
                                              "  <Name>Core.SERVICECALL</Name>\r\n" +
                                              "  <Data>\r\n" +
                                              "    <Alias>{0}</Alias>\r\n" +
                                              "    <COMMAND>\r\n" +
                                              "      <READ Name=\"GROSS\" />\r\n" +
                                              "    </COMMAND>\r\n" +
                                              "  </Data>\r\n" +
                                              "</Command>";

        //ritorna il peso netto
        public const string GetNet = "<Command>\r\n" +
                                        "  <Name>Core.SERVICECALL</Name>\r\n" +
                                        "  <Data>\r\n" +
                                            "    <Alias>{0}</Alias>\r\n" +
                                        "    <COMMAND>\r\n" +
                                        "      <READ Name=\"NET\" />\r\n" +
                                        "    </COMMAND>\r\n" +
                                        "  </Data>\r\n" +
                                        "</Command>";

        //ritorna il numero delle celle
        public const string GetNumber = "<Command>\r\n" +
                                        "  <Name>Core.SERVICECALL</Name>\r\n" +
                                        "  <Data>\r\n" +
                                            "    <Alias>{0}</Alias>\r\n" +
                                        "    <COMMAND>\r\n" +
                                        "      <READ Name=\"CELLS NO\" />\r\n" +
                                        "    </COMMAND>\r\n" +
                                        "  </Data>\r\n" +
                                        "</Command>";

        //ritorna la tara
        public const string GetTare = "<Command>\r\n" +
                                              "  <Name>Core.SERVICECALL</Name>\r\n" +
                                              "  <Data>\r\n" +
                                              "    <Alias>{0}</Alias>\r\n" +
                                              "    <COMMAND>\r\n" +
                                              "      <READ Name=\"TARE\" />\r\n" +
                                              "    </COMMAND>\r\n" +
                                              "  </Data>\r\n" +
                                              "</Command>";

        //ritorna la tara di posizione 1
        public const string GetTareP1 = "<Command>\r\n" +
                                              "  <Name>Core.SERVICECALL</Name>\r\n" +
                                              "  <Data>\r\n" +
                                              "    <Alias>{0}</Alias>\r\n" +
                                              "    <COMMAND>\r\n" +
                                              "      <READ Name=\"TARE P1\" />\r\n" +
                                              "    </COMMAND>\r\n" +
                                              "  </Data>\r\n" +
                                              "</Command>";

        //ritorna la tara di posizione 2
        public const string GetTareP2 = "<Command>\r\n" +
                                              "  <Name>Core.SERVICECALL</Name>\r\n" +
                                              "  <Data>\r\n" +
                                              "    <Alias>{0}</Alias>\r\n" +
                                              "    <COMMAND>\r\n" +
                                              "      <READ Name=\"TARE P2\" />\r\n" +
                                              "    </COMMAND>\r\n" +
                                              "  </Data>\r\n" +
                                              "</Command>";

        //ritorna il peso del contenuto del servizio di pesatura Comando un pò diverso 
        public const string GetWeight = "<Command>\r\n" +
                                              "  <Name>Core.SERVICECALL</Name>\r\n" +
                                              "  <Data>\r\n" +
                                              "    <Alias>{0}</Alias>\r\n" +
                                              "    <COMMAND>\r\n" +
                                              "      <READ Name=\"CELLS WEIGHT\" />\r\n" +
                                              "    </COMMAND>\r\n" +
                                              "  </Data>\r\n" +
                                              "</Command>";


        //Comando test Garbefen
        //ritorna l uso legale del dispositivo
        public const string LegalUsage = "<Command>\r\n" +
                                               "  <Name>Core.SERVICECALL</Name>\r\n" +
                                               "  <Data>\r\n" +
                                               "    <Alias>{0}</Alias>\r\n" +
                                               "    <COMMAND>\r\n" +
                                               "      <TEST Name=\"LEGAL USAGE\" />\r\n" +
                                               "    </COMMAND>\r\n" +
                                               "  </Data>\r\n" +
                                               "</Command>";


        //comando di blocco del peso valido
        public const string LockValidWeight = "<Command>\r\n" +
                                              "  <Name>Core.SERVICECALL</Name>\r\n" +
                                              "  <Data>\r\n" +
                                              "    <Alias>{0}</Alias>\r\n" +
                                              "    <COMMAND Nobloc=\"TRUE\">\r\n" +
                                              "      <EXEC Name=\" VALID WEIGHT LOCK\" />\r\n" +
                                              "    </COMMAND>\r\n" +
                                              "  </Data>\r\n" +
                                              "</Command>";

        //comando di blocco del peso
        public const string LockWeight = "<Command>\r\n" +
                                              "  <Name>Core.SERVICECALL</Name>\r\n" +
                                              "  <Data>\r\n" +
                                              "    <Alias>{0}</Alias>\r\n" +
                                              "    <COMMAND Nobloc=\"TRUE\">\r\n" +
                                              "      <EXEC Name=\" WEIGHT LOCK\" />\r\n" +
                                              "    </COMMAND>\r\n" +
                                              "  </Data>\r\n" +
                                              "</Command>";

        //ritorna se il peso è a centro zero
        public const string TestCenterZero = "<Command>\r\n" +
                                          "  <Name>Core.SERVICECALL</Name>\r\n" +
                                          "  <Data>\r\n" +
                                          "    <Alias>{0}</Alias>\r\n" +
                                          "    <COMMAND>\r\n" +
                                          "      <TEST Name=\"CENTER ZERO\" />\r\n" +
                                          "    </COMMAND>\r\n" +
                                          "  </Data>\r\n" +
                                          "</Command>";


        //ritorna errore di configurazione
        public const string TestConfigError = "<Command>\r\n" +
                                          "  <Name>Core.SERVICECALL</Name>\r\n" +
                                          "  <Data>\r\n" +
                                          "    <Alias>{0}</Alias>\r\n" +
                                          "    <COMMAND>\r\n" +
                                          "      <TEST Name=\"CONFIG ERROR\" />\r\n" +
                                          "    </COMMAND>\r\n" +
                                          "  </Data>\r\n" +
                                          "</Command>";


        //ritorna se c'è errore di scala
        public const string TestScaleError = "<Command>\r\n" +
                                          "  <Name>Core.SERVICECALL</Name>\r\n" +
                                          "  <Data>\r\n" +
                                          "    <Alias>{0}</Alias>\r\n" +
                                          "    <COMMAND>\r\n" +
                                          "      <TEST Name=\"SCALE ERROR\" />\r\n" +
                                          "    </COMMAND>\r\n" +
                                          "  </Data>\r\n" +
                                          "</Command>";


        //ritorna se il peso è stabile
        public const string TestStableStatus = "<Command>\r\n" +
                                          "  <Name>Core.SERVICECALL</Name>\r\n" +
                                          "  <Data>\r\n" +
                                          "    <Alias>{0}</Alias>\r\n" +
                                          "    <COMMAND>\r\n" +
                                          "      <TEST Name=\"STAND STILL\" />\r\n" +
                                          "    </COMMAND>\r\n" +
                                          "  </Data>\r\n" +
                                          "</Command>";


        //ritorna lo stato
        public const string TestStatusWord = "<Command>\r\n" +
                                          "  <Name>Core.SERVICECALL</Name>\r\n" +
                                          "  <Data>\r\n" +
                                          "    <Alias>{0}</Alias>\r\n" +
                                          "    <COMMAND>\r\n" +
                                          "      <READ Name=\"STATUS WORD\"/>\r\n" +
                                          "    </COMMAND>\r\n" +
                                          "  </Data>\r\n" +
                                          "</Command>";


        //ritorna se è abilitata la tara1
        public const string TestTareP1_enabled = "<Command>\r\n" +
                                          "  <Name>Core.SERVICECALL</Name>\r\n" +
                                          "  <Data>\r\n" +
                                          "    <Alias>{0}</Alias>\r\n" +
                                          "    <COMMAND>\r\n" +
                                          "      <TEST Name=\"TARE P1 ENABLED\" />\r\n" +
                                          "    </COMMAND>\r\n" +
                                          "  </Data>\r\n" +
                                          "</Command>";


        //ritorna se è abilitata la tara2
        public const string TestTareP2_enabled = "<Command>\r\n" +
                                          "  <Name>Core.SERVICECALL</Name>\r\n" +
                                          "  <Data>\r\n" +
                                          "    <Alias>{0}</Alias>\r\n" +
                                          "    <COMMAND>\r\n" +
                                          "      <TEST Name=\"TARE P2 ENABLED\" />\r\n" +
                                          "    </COMMAND>\r\n" +
                                          "  </Data>\r\n" +
                                          "</Command>";

        /// <summary>
        /// Builds a TEST service call for the WEIGHT LOCKED state, with the same `Nobloc="TRUE"`
        /// attribute on COMMAND that LockWeight, LockValidWeight and UnlockWeight carry. The other
        /// TEST commands in this region, such as TestStableStatus, have no such attribute. Only the
        /// alias is filled in. For example, string.Format(TestWeightLocked, "W1") gives
        /// `&lt;Alias&gt;W1&lt;/Alias&gt;` and leaves the rest unchanged.
        /// </summary>
        public const string TestWeightLocked = "<Command>\r\n" +
                                          "  <Name>Core.SERVICECALL</Name>\r\n" +
                                          "  <Data>\r\n" +
                                          "    <Alias>{0}</Alias>\r\n" +
                                          "    <COMMAND Nobloc=\"TRUE\">\r\n" +
                                          "      <TEST Name=\"WEIGHT LOCKED\" />\r\n" +
                                          "    </COMMAND>\r\n" +
                                          "  </Data>\r\n" +
                                          "</Command>";

        /// <summary>
        /// Matches LockWeight character for character except for the EXEC Name text. Both carry
        /// `Nobloc="TRUE"` and the leading space inside the Name value. Keep the two texts
        /// consistent when editing either one.
        /// </summary>
        public const string UnlockWeight = "<Command>\r\n" +
                                          "  <Name>Core.SERVICECALL</Name>\r\n" +
                                          "  <Data>\r\n" +
                                          "    <Alias>{0}</Alias>\r\n" +
                                          "    <COMMAND Nobloc=\"TRUE\">\r\n" +
                                          "      <EXEC Name=\" WEIGHT UNLOCK\" />\r\n" +
                                          "    </COMMAND>\r\n" +
                                          "  </Data>\r\n" +
                                          "</Command>";

        /// <summary>
        /// Writes ROUND VALUE with a fixed Value of "117,9", which uses a comma as the decimal
        /// separator, the same text SetTare writes. Composite formatting only replaces `{0}` with
        /// the alias and leaves "117,9" alone, because it is not inside braces. To send a different
        /// value, the text needs its own placeholder, such as `{1}`, and the caller needs a
        /// matching argument.
        /// </summary>
        public const string RoundValue = "<Command>\r\n" +
                                    "  <Name>Core.SERVICECALL</Name>\r\n" +
                                    "  <Data>\r\n" +
                                    "    <Alias>{0}</Alias>\r\n" +
                                    "    <COMMAND>\r\n" +
                                    "      <WRITE Name=\"ROUND VALUE\"  Value=\"117,9\"/>\r\n" +
                                    "    </COMMAND>\r\n" +
                                    "  </Data>\r\n" +
                                    "</Command>";

        //comando di scrittura dell'arroondamento del valore con l'unita di misura , unita di misura nel caso è g
        public const string RoundValueToUnit = "<Command>\r\n" +
                                    "  <Name>Core.SERVICECALL</Name>\r\n" +
                                    "  <Data>\r\n" +
                                    "    <Alias>{0}</Alias>\r\n" +
                                    "    <COMMAND>\r\n" +
                                    "      <WRITE Name=\"ROUND VALUE TO UNIT\" Value=\"9700,9  g\" />\r\n" +
                                    "    </COMMAND>\r\n" +
                                    "  </Data>\r\n" +
                                    "</Command>";


        //ritorna informazioni della SE6 
        public const string Scale = "<Command>\r\n" +
                                              "  <Name>Core.SERVICECALL</Name>\r\n" +
                                              "  <Data>\r\n" +
                                              "    <Alias>{0}</Alias>\r\n" +
                                              "    <COMMAND>\r\n" +
                                              "      <READ Name=\"SCALE DIAG\" />\r\n" +
                                              "    </COMMAND>\r\n" +
                                              "  </Data>\r\n" +
                                              "</Command>";


        //comando di scrittura della tara nel servizio wegh, con valore 117,9
        public const string SetTare = "<Command>\r\n" +
                                              "  <Name>Core.SERVICECALL</Name>\r\n" +
                                              "  <Data>\r\n" +
                                              "    <Alias>{0}</Alias>\r\n" +
                                              "    <COMMAND>\r\n" +
                                              "      <WRITE Name=\"TARE\" Value=\"117,9\" />\r\n" +
                                              "    </COMMAND>\r\n" +
                                              "  </Data>\r\n" +
                                              "</Command>";

        //comando di scrittura della tara P1 nel servizio wegh con valore 56
        public const string SetTareP1 = "<Command>\r\n" +
                                              "  <Name>Core.SERVICECALL</Name>\r\n" +
                                              "  <Data>\r\n" +
                                              "    <Alias>{0}</Alias>\r\n" +
                                              "    <COMMAND>\r\n" +
                                              "      <WRITE Name=\"TARE P1\" Value=\"56\" />\r\n" +
                                              "    </COMMAND>\r\n" +
                                              "  </Data>\r\n" +
                                              "</Command>";

        //comando di scrittura della tara P2 nel servizio wegh con valore 92
        public const string SetTareP2 = "<Command>\r\n" +
                                              "  <Name>Core.SERVICECALL</Name>\r\n" +
                                              "  <Data>\r\n" +
                                              "    <Alias>{0}</Alias>\r\n" +
                                              "    <COMMAND>\r\n" +
                                              "      <WRITE Name=\"TARE P2\" Value=\"92\" />\r\n" +
                                              "    </COMMAND>\r\n" +
                                              "  </Data>\r\n" +
                                              "</Command>";

        //comando di azzeramento
        public const string SetZero = "<Command>\r\n" +
                                                "  <Name>Core.SERVICECALL</Name>\r\n" +
                                                "  <Data>\r\n" +
                                                "    <Alias>{0}</Alias>\r\n" +
                                                "    <COMMAND>\r\n" +
                                                "      <EXEC Name=\" ZERO SET\" />\r\n" +
                                                "    </COMMAND>\r\n" +
                                                "  </Data>\r\n" +
                                                "</Command>";

        #endregion
    }
}
