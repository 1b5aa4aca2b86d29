#!/usr/bin/env python3
"""Stand-in for the triPOS service, which drives an Element card terminal this machine lacks.

It serves POST /api/v1/sale on localhost (default port 8080). A request must carry a tp-authorization
header signed, as the tray program signs it, with the developer key and secret of the triPOS.config
beside this file (or the folder given with --config); otherwise it answers 401. The sale is answered
from the request: its amount, its ticket number as the transaction id, and the card read by chip,
or keyed when the card holder is not present. An amount ending in 99 pence is declined.

    python3 tripos.py [--port N] [--config FOLDER]
"""
import argparse
import datetime
import hashlib
import hmac
import json
import os
import xml.etree.ElementTree as ElementTree
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer


def credentials(folder):
    config = ElementTree.parse(os.path.join(folder, "triPOS.config"))
    return config.find(".//developerKey").text.strip(), config.find(".//developerSecret").text.strip()


def signed(authorization, method, path, body, key, secret):
    fields = dict(part.strip().split("=", 1) for part in authorization.split(","))
    if fields.get("Credential") != key or fields.get("SignedHeaders"):
        return False
    canonical = "\n".join([method, path, fields["Nonce"], fields["RequestDate"], hashlib.sha256(body).hexdigest()])
    expected = hmac.new(secret.encode(), canonical.encode(), hashlib.sha256).hexdigest()
    return hmac.compare_digest(expected, fields.get("Signature", ""))


class TriPos(BaseHTTPRequestHandler):
    def do_POST(self):
        body = self.rfile.read(int(self.headers.get("Content-Length", 0)))
        key, secret = credentials(self.server.config)
        if self.path != "/api/v1/sale":
            return self.answer(404, {"_hasErrors": True, "_errors": [{"developerMessage": "not found"}]})
        if not signed(self.headers.get("tp-authorization", ""), "POST", self.path, body, key, secret):
            return self.answer(401, {"_hasErrors": True, "_errors": [{"developerMessage": "tp-authorization is not valid"}]})
        sale = json.loads(body)
        amount = sale["TransactionAmount"]
        approved = not amount.endswith(".99")
        present = sale.get("CardHolderPresentCode", 0) == 0
        self.answer(200, {
            "isApproved": approved, "approvedAmount": float(amount) if approved else 0, "totalAmount": float(amount),
            "approvalNumber": "A" + sale["TicketNumber"] if approved else "", "transactionId": sale["TicketNumber"],
            "merchantId": "M" + sale["LaneId"], "terminalId": "T" + sale["LaneId"], "accountNumber": "************0119",
            "cardLogo": "Visa", "cardHolderName": "A N OTHER", "statusCode": "Approved" if approved else "Declined",
            "transactionDateTime": datetime.datetime.now().isoformat(), "paymentType": "Credit",
            "entryMode": "ContactIcc" if present else "Keyed", "_hasErrors": False, "_errors": [],
            "_processor": {"hostResponseCode": "00" if approved else "05", "hostResponseMessage": "AUTHORISED" if approved else "DO NOT HONOUR"},
            "emv": {"applicationIdentifier": "A0000000031010", "applicationPreferredName": "VISA DEBIT",
                    "tags": [{"key": "5F34", "value": "01"}, {"key": "5F24", "value": "281231"}]} if present else None})

    def answer(self, status, content):
        data = json.dumps(content).encode()
        self.send_response(status)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)


if __name__ == "__main__":
    arguments = argparse.ArgumentParser()
    arguments.add_argument("--port", type=int, default=8080)
    arguments.add_argument("--config", default=os.path.dirname(os.path.abspath(__file__)))
    options = arguments.parse_args()
    server = ThreadingHTTPServer(("localhost", options.port), TriPos)
    server.config = options.config
    print(f"triPOS stand-in on port {options.port}", flush=True)
    server.serve_forever()
