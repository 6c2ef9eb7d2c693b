/*
 * Drives the confirm and undo side of SiTef card transactions, plus card reading, banking,
 * administration and direct pin pad routines. Payments are stored as restore points in the current
 * user's registry. ConfirmTransaction matches document keys against those stored payments and
 * queues the matches in _pendingToConfirm. FinishTransactions later confirms the queue one by one
 * under exclusive access. VerifyUnfinishedOperation either confirms or cancels every stored
 * restore point and reports the result through display events. Every confirm or cancel loop sets
 * CurrentFiscalReceipt and CurrentDateTime from the transaction before calling
 * ConfirmCurrentOperation or CancelCurrentOperation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using InteropTools;
using Newtonsoft.Json;

namespace OnlinePayment
{
	public partial class Sitef : OnlinePaymentBase
	{
		/// <summary>
		/// Only queues matches; nothing is sent to SiTef until FinishTransactions. The text taken
		/// by Right(":") from each key is compared with both NSUHost and NSU of the stored restore
		/// points, and the first match is queued. Keys with no match are logged and skipped. The
		/// method returns true even for an empty array or no matches, and a key given twice queues
		/// the same transaction twice.
		/// </summary>
		public override bool ConfirmTransaction(string[] documents)
		{
			LogConfig.Debug("SiTef - ConfirmTransaction - documents: " + string.Join(",", documents));
			if (documents.Length != 0)
			{
				var list = GetPendingTransactions();

				foreach (var docKey in documents)
				{
					var nsuValue = docKey.Right(":");
					var item = list.FirstOrDefault(p => (p.NSUHost == nsuValue || p.NSU == nsuValue));

					LogConfig.Debug($"SiTef - ConfirmTransaction - nsuValue: {nsuValue} - match: {item != null}");
					if(item != null)
					{
						_pendingToConfirm.Add(item);
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Unlike ConfirmTransaction, this matches on NSUHost only and cancels at once instead of
		/// queueing. Unmatched keys are skipped. The first cancel that fails returns false, and
		/// documents after it are not processed.
		/// </summary>
		public override bool UndoTransaction(string[] documents)
		{
			LogConfig.Debug("SiTef - UndoTransaction - documents: " + string.Join(",", documents));
			if (documents.Length != 0)
			{
				var list = GetPendingTransactions();

				foreach (var docKey in documents)
				{
					var nsuValue = docKey.Right(":");
					var item = list.FirstOrDefault(p => p.NSUHost == nsuValue);

					if (item == null) continue;

					// Set per transaction before the cancel call, as in every confirm and cancel
					// loop in this class.
					CurrentFiscalReceipt = item.FiscalNumber;
					CurrentDateTime = item.DateTime;

					if (!CancelCurrentOperation(item.PaymentNumber)) return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Walks the queue from last to first and cancels each entry, ignoring each cancel's
		/// result. It then empties the queue and always returns true.
		/// </summary>
		public override bool UndoConfirmedTransactions()
		{
			LogConfig.Debug($"Sitef - UndoConfirmedTransactions - _confirmedTransactions.Count: {_confirmedTransactions.Count}");
			for (var index = _pendingToConfirm.Count - 1; index >= 0; index--)
			{
				var confirmed = _pendingToConfirm[index];

				CurrentDateTime = confirmed.DateTime;
				CurrentFiscalReceipt = confirmed.FiscalNumber;
				CancelCurrentOperation(confirmed.PaymentNumber);
			}

			_pendingToConfirm.Clear();

			return true;
		}

		public override bool FinishTransactions(bool clearRestorePoint = true)
		{
			LogConfig.Debug($"SiTef - FinishTransactions - clearRestorePoint: {clearRestorePoint}");

			// Release in finally happens only when this call acquired the access, so an early
			// refusal or an exception before acquisition releases nothing.
			bool exclusiveAccessTaken = false;

			try
			{
				// Nothing is confirmed unless the exclusive access is had, so a false return leaves
				// _pendingToConfirm for a retry.
				if (_acessoExclusivoStartOperation != null || !AcessoExclusivo("FinishTransactions", "EndOperation", ref _acessoExclusivoEndOperation) )
				{
					LogConfig.Debug("Sitef - FinishTransactions - Already in operation active");
					return false;
				}

				exclusiveAccessTaken = true;

				// Results of ConfirmCurrentOperation are not checked. A transaction whose DateTime
				// is DateTime.MinValue is confirmed with the current time instead.
				foreach (var transaction in _pendingToConfirm)
				{
					CurrentFiscalReceipt = transaction.FiscalNumber;
					CurrentDateTime = transaction.DateTime == DateTime.MinValue ? DateTime.Now : transaction.DateTime;
					ConfirmCurrentOperation(transaction.PaymentNumber);
				}

				// Restore points still stored in the registry then go through the cancel branch of
				// VerifyUnfinishedOperation.
				CancelAllPendingOperations();

				if (clearRestorePoint) ClearRestorePoint();

				// Both lists are cleared only on this success path. An exception above skips the
				// clearing, so the method returns false with the queue kept.
				_confirmedTransactions.Clear();
				_pendingToConfirm.Clear();

				return true;
			}
			catch (Exception ex)
			{
				LogConfig.Error("Sitef - FinishTransactions - Except: " + ex.Message + " -> " + ex.StackTrace);
				return false;
			}
			finally
			{
				if (exclusiveAccessTaken)
                   LiberarAcessoExclusivo("FinishTransactions", ref _acessoExclusivoEndOperation);

			}
		}

		/// <summary>
		/// Passing false twice selects the cancel branch with isInitializing false, so
		/// ignoreSitefConfimCancelOp is false and each stored transaction is actually cancelled.
		/// </summary>
		public override bool CancelAllPendingOperations()
		{
			LogConfig.Debug("SiTef - CancelAllPendingOperations");
			return VerifyUnfinishedOperation(false, false);
		}

		/// <summary>
		/// The restore point is cleared only when StartOperation succeeds.
		/// </summary>
		public override bool CancelTransaction(ref OperationInfo operationInfo)
		{
			LogConfig.Debug("SiTef - CancelOperation - OperationType: " + operationInfo.OperationType.ToString());
			if (!StartOperation(ref operationInfo)) return false;

			ClearRestorePoint();
			return true;
		}

		public bool CancelPrepaidCharge(string data)
		{
			LogConfig.Debug("SiTef - CancelPrepaidCharge");
			return true;
		}

		/// <summary>
		/// Each value under "OnlinePaymentsRestorePoint" in the current user's registry becomes one
		/// PendingTransaction via LoadRestorePoint. On an exception the operator is shown an error,
		/// and the transactions loaded before the failure are still returned. Callers therefore get
		/// a possibly partial list, never null.
		/// </summary>
		private List<PendingTransaction> GetPendingTransactions()
		{
			LogConfig.Debug("SiTef - GetPendingTransactions");
			var pendingTransactions = new List<PendingTransaction>();

			try
			{
				foreach (string value in RegistryTools.CurrentUserEnumValues("OnlinePaymentsRestorePoint"))
				{
					var transaction = new PendingTransaction();
					transaction.LoadRestorePoint(value);
					pendingTransactions.Add(transaction);
				}

				LogConfig.Debug("pendingTransactions: " + pendingTransactions.AsJson());
			}
			catch (Exception ex)
			{
				var displayErrorEventArgs = new DisplayErrorEventArgs
				{
					Message = $"Não foi possível recuperar as transações pendentes: {ex.GetCompleteExceptionMessage()}"
				};
				OnDisplayError(this, displayErrorEventArgs);
			}

			LogConfig.Debug("SiTef - GetPendingTransactions - Result: " + pendingTransactions.AsJson());
			return pendingTransactions;
		}

		/// <summary>
		/// true confirms every stored transaction and false cancels them. ignoreSitefConfimCancelOp
		/// is true only when isInitializing and DontCancelConfirmPendingsOnRecovery are both true.
		/// In that case the cancel branch makes no SiTef calls but still reports the transactions
		/// and clears the restore point.
		/// </summary>
		public bool VerifyUnfinishedOperation(bool confirmUnfinishedOperations, bool isInitializing = false)
		{
			bool ignoreSitefConfimCancelOp = isInitializing && DontCancelConfirmPendingsOnRecovery;
			LogConfig.Debug($"SiTef - VerifyUnfinishedOperation - confirmUnfinishedOperations: {confirmUnfinishedOperations} " +
			                        $"- DontCancelConfirmPendingsOnRecovery: {DontCancelConfirmPendingsOnRecovery} " +
			                        $"- ignoreSitefConfimCancelOp: {ignoreSitefConfimCancelOp} ");
			var displayMessageEventArgs = new DisplayMessageEventArgs();
			var displayErrorEventArgs = new DisplayErrorEventArgs();

			var pendingTransactions = GetPendingTransactions();

			// With nothing stored, the method returns true without showing a message and without
			// clearing the restore point.
			if (pendingTransactions.Count == 0)
			{
				//pois pode ser um novo frente de caixa recem iniciado
				return true;
			}

			displayMessageEventArgs.Message = "Configurando SiTef. Aguarde...";
			OnDisplayMessage(this, displayMessageEventArgs);

			var operations = string.Empty;

			if (confirmUnfinishedOperations)
			{
				if (pendingTransactions.Count > 0)
				{
					foreach (var transaction in pendingTransactions)
					{
						CurrentFiscalReceipt = transaction.FiscalNumber;
						CurrentDateTime = transaction.DateTime;
						// A failed confirmation returns false before the message and before
						// ClearRestorePoint, so the restore points remain for a later attempt.
						if (!ConfirmCurrentOperation(transaction.PaymentNumber)) return false;
						operations += $"NSU: {transaction.NSUHost} ({transaction.Value:C})\r\n";
					}

					// The singular or plural text is chosen by count. For two transactions the
					// plural text is followed by two "NSU: ..." lines with values in the current
					// culture's currency format.
					OnDisplayError(this, new DisplayErrorEventArgs
					{
						Message = (pendingTransactions.Count == 1
							             ? "Última transação TEF foi efetuada. Favor reimprimir o cupom"
							             : "Últimas transações TEF foram efetuadas. Favor reimprimir os cupons")
						             + $".\nCaso Cielo utilizar apenas 6 últimos dígitos.\n\n{operations}"
					});
				}
			}
			else //a config veio para nao desfazer operacoes sitef, entao apenas cancelamos
			{
				var pendingToJson = string.Empty;

				try
				{
					// The whole list is reported as JSON with the PendingOperationsFound id before
					// any cancellation. If serialization throws, a fixed JSON error object is sent
					// instead.
					pendingToJson = JsonConvert.SerializeObject(pendingTransactions);
				}
				catch (Exception)
				{
					pendingToJson = "{\"error\": \"Não foi possível fazer o parse do objeto de transações\"}";
				}

				OnDisplayError(this,
				               new DisplayErrorEventArgs
				               {
					               IdEvent = (int) OnlinePaymentEvent.PendingOperationsFound,
					               Message = pendingToJson
				               });

				foreach (var trans in pendingTransactions)
				{
					CurrentFiscalReceipt = trans.FiscalNumber;
					CurrentDateTime = trans.DateTime;
					// When ignoreSitefConfimCancelOp is true, no cancel call is made but the NSU
					// line is still added. A failed cancel returns false before the
					// SitefCancelation message and before clearing.
					if (!ignoreSitefConfimCancelOp && !CancelCurrentOperation(trans.PaymentNumber)) return false;
					operations += $"NSU: {trans.NSUHost} ({trans.Value:C}) - {trans.DateTime:dd/MM/yyyy HH:mm:ss} \r\n";
				}

				var msg = string.Format("\nA T E N Ç Ã O !\r\nA transação TEF não foi concluída com sucesso! Favor reter o cupom:\r\n*** {0} ***\r\n{1}", 
				                        "SiTEF", operations
				                       );


				displayErrorEventArgs = new DisplayErrorEventArgs()
				                        {
					                        IdEvent = (int) OnlinePaymentEvent.SitefCancelation,
					                        Message = msg
				                        };

				OnDisplayError(this, displayErrorEventArgs);
			}


			// Reached only when every confirm or cancel succeeded or was skipped.
			ClearRestorePoint();

			return true;
		}

		/// <summary>
		/// The tracks are set to empty first, so every false return leaves them empty. After the
		/// interactive read starts, OperationTransaction runs the dialog as an Administration
		/// operation. The tracks are then read from OperationData entries 150 and 151, with an
		/// empty string when an entry is absent.
		/// </summary>
		public bool ReadCard(string strMessage, out string strTrack1, out string strTrack2)
		{
			LogConfig.Debug("SiTef - ReadCard - strMessage: " + strMessage);
			OperationData = new Dictionary<int, string>();
			BankPaymentsData = new List<BankPaymentData>();

			strTrack1 = "";
			strTrack2 = "";

			var intRetorno = LeCartaoInterativo(strMessage);
			if (!VerifyResponse(intRetorno)) return false;

			var operationInfo = new OperationInfo {OperationType = OnlinePaymentType.Administration};
			if (!OperationTransaction(ref operationInfo)) return false;

			strTrack1 = OperationData.ContainsKey(150) ? OperationData[150] : "";
			strTrack2 = OperationData.ContainsKey(151) ? OperationData[151] : "";

			return true;
		}

		/// <summary>
		/// NoStatus is true only while ReadCard runs and is reset to false after it returns.
		/// </summary>
		public bool ReadCardSilent(string strMessage, out string strTrack1, out string strTrack2)
		{
			LogConfig.Debug("SiTef - ReadCardSilent - strMessage: " + strMessage);
			NoStatus = true;
			var result = ReadCard(strMessage, out strTrack1, out strTrack2);
			NoStatus = false;
			return result;
		}

		/// <summary>
		/// The date and time strings come from the same CurrentDateTime, so they describe one
		/// instant. AdditionalRestrictions is used once and then cleared. For example, "X" with
		/// CieloPremia gives "[X]{TipoTratamento=4;}", while an empty value without CieloPremia
		/// gives "[]". A restore point for ValorTotal is created only after the dialog succeeds.
		/// </summary>
		public bool BankOperation(ref OperationInfo operationInfo)
		{
			LogConfig.Debug("SiTef - BankOperation - OperationType: " + operationInfo.OperationType.ToString());
			OperationData = new Dictionary<int, string>();
			BankPaymentsData = new List<BankPaymentData>();

			CurrentDateTime = DateTime.Now;
			var date = CurrentDateTime.ToString("yyyyMMdd");
			var time = CurrentDateTime.ToString("HHmmss");

			var optional = "";
			if (!string.IsNullOrWhiteSpace(AdditionalRestrictions))
			{
				optional += AdditionalRestrictions;
				AdditionalRestrictions = "";
			}

			optional = "[" + optional + "]";
			if (CieloPremia)
				optional += "{TipoTratamento=4;}";

			var intRetorno = CorrespondenteBancarioSiTefInterativo(CurrentFiscalReceipt, date, time, "", optional);

			if (!VerifyResponse(intRetorno)) return false;

			if (!OperationTransaction(ref operationInfo)) return false;

			if (!CreateRestorePoint(operationInfo.ValorTotal)) return false;

			return true;
		}

		/// <summary>
		/// Runs an Administration-type operation through StartOperation.
		/// </summary>
		public bool Administration()
		{
			LogConfig.Debug("SiTef - Administration");
			var operationInfo = new OperationInfo();
			operationInfo.OperationType = OnlinePaymentType.Administration;
			return StartOperation(ref operationInfo);
		}

		public override string RequestPinPadData(string message, string confirmation, int minSize, int maxSize)
		{
			LogConfig.Debug("SiTef - RequestPinPadData - message: " + message);
			
			string accessKey = "<PINPAD_ACCESS_KEY>";
			string identifier = "<MERCHANT_TAX_ID>";

			// Layout is "01", minSize and maxSize as two digits each, the message padded to 32 and
			// the confirmation padded to 16. For example, minSize 4 and maxSize 8 start the key
			// with "010408".
			string key = "01" + string.Format("{0:00}", minSize) + string.Format("{0:00}", maxSize) + message.PadRight(32) + confirmation.PadRight(16);

			if(maxSize > 11)
			{
				// Any maxSize above 11 sends this fixed two-field request instead, so minSize,
				// message and confirmation are not used.
				key = "020808CNPJ 8 DIGITOS                  CONFIRMA 8?     |xx.xxx.xxx      0606CNPJ 6 DIGITOS                  CONFIRMA 6?     |xxxx-xx         ";
			}

			var output = new byte[256];
			var resp = ObtemDadoPinPadDiretoEx(accessKey, identifier, key, output);

			var s = Encoding.Default.GetString(output);

			// A nonzero response gives an empty string. Otherwise characters 2–3 hold the length
			// of the field starting at index 4, so an output beginning "xx05abcde" yields "abcde".
			if (resp != 0) return "";

			if(maxSize <= 11)
				return s.Substring(4, int.Parse(s.Substring(2, 2)));
			
			// In the two-field case, characters 12–13 give the length of a second field at index
			// 14, which is appended to the first.
			return s.Substring(4, int.Parse(s.Substring(2, 2))) + s.Substring(14, int.Parse(s.Substring(12, 2)));
		}

		/// <summary>
		/// Works in three steps: get a security key, read the password with that key, then obtain
		/// the password. Each step's status is checked, and any failure returns an empty string.
		/// The two status buffers are decoded as text and parsed as integers.
		/// </summary>
		public override string RequestPinpadPassword()
		{
			byte[] outputSecretKey = new byte[64];
			string bin;
			string keySecret;
			
			bin = "0087900000000000=";
			keySecret = "<MASTER_KEY>";

			byte[] returnSecretKey = new byte[2];
			SEObtemChaveSeguranca(outputSecretKey, bin, keySecret, returnSecretKey);
			var ret = int.Parse(Encoding.Default.GetString(returnSecretKey));

			if (ret != 0) return "";

			var pinPadReturn = new byte[20];
			int respCard = LeSenhaDireto(Encoding.Default.GetString(outputSecretKey), pinPadReturn);
			
			// -43 returns an empty string directly, without passing through VerifyResponse.
			if (respCard == -43) return "";

			if (!VerifyResponse(respCard))
				return "";

			byte[] returnPass = new byte[50];
			byte[] returnPass1 = new byte[2];
			SEObtemSenhaClienteDireto(returnPass, Encoding.Default.GetString(pinPadReturn), Encoding.Default.GetString(outputSecretKey), keySecret, returnPass1);
			ret = int.Parse(Encoding.Default.GetString(returnPass1));

			if (ret != 0) return "";

			string passwordReturn = Encoding.Default.GetString(returnPass);
			// The first two characters give the password's length. For example, "04abcd" yields
			// "abcd" after trimming.
			passwordReturn = passwordReturn.Substring(2, int.Parse(passwordReturn.Left(2))).Trim();

			return passwordReturn;
		}

		/// <summary>
		/// Only while _awaitPinPad is true does this set _operacaoCancelada and return true.
		/// Otherwise it returns false and leaves the flag unchanged.
		/// </summary>
		public override bool SetCancelOperation()
		{
			LogConfig.Debug("SiTef - SetCancelOperation");

			if (!_awaitPinPad)
			{
				LogConfig.Debug("SiTef - SetCancelOperation - Aborted, not waiting interaction" );
				return false;
			}

			_operacaoCancelada = true;
			return true;
		}
	}
}
